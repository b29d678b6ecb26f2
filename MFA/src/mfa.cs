/*
 * Signs a user in with ADAL to get a Microsoft Graph access token, then reads that user's profile
 * from Graph and returns it as a User. Login picks silent or interactive token acquisition, falls
 * back to one interactive attempt if that fails, and then calls the Graph /me endpoint with the
 * token. Failures are not thrown; they come back as a User whose error field holds the exception
 * message. SignOut clears the token cache of a context built on the logout authority and reports
 * the outcome as a string.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MFA
{
    public static class mfa
    {
        #region Declare variables
        /// <summary>
        /// Application id sent with every token request in Login.
        /// </summary>
        public static string clientId = "00000000-0000-0000-0000-000000000000";

        public static string commonAuthority = "https://login.microsoftonline.com/common/tenant.example/";
        public static string logoutAuthority = "https://login.windows.net/tenant.example/oauth2/logout?post_logout_redirect_uri=https://oath2.tenant.example";

        public static Uri returnUri = new Uri("https://oath2.tenant.example");
        /// <summary>
        /// Resource that tokens are requested for; the bearer token sent to /me must be issued for
        /// it.
        /// </summary>
        const string graphResourceUri = "https://graph.microsoft.com";
        #endregion
        #region Logon methods
        /// <summary>
        /// Perform login and get user profile.
        /// </summary>
        /// <param name="parent">Indicates the parent screen invoking this method.</param>
        /// <returns>User profile of the user that logged in.</returns>
        public static async Task<User> Login(IPlatformParameters parent, string userid = "")
        {
            //Initialize variables
            AuthenticationResult authResult = null;
            JObject userObject = null;
            //The AuthenticationContext is ADALs primary class,  
            //which we will use to obtain access tokens 
            AuthenticationContext authContext = new AuthenticationContext(commonAuthority);

            //Acquire the authentication result
            try
            {

                // A null or empty userid skips the cache and goes straight to interactive sign-in
                // without a user hint.
                if (!string.IsNullOrEmpty(userid))
                {
                    // The silent path is tried only when the cache holds any item; the context is
                    // rebuilt on the first cached item's authority so the lookup uses the
                    // authority that token was stored under.
                    if (authContext.TokenCache.ReadItems().Count() > 0)
                    {
                        //the token is currently in the cache. 
                        authContext = new AuthenticationContext(authContext.TokenCache.ReadItems().First().Authority);
                        // If no usable cached token matches this user, this throws and the catch
                        // below tries interactive sign-in instead.
                        authResult = await authContext.AcquireTokenSilentAsync(graphResourceUri, clientId, new UserIdentifier(userid, UserIdentifierType.RequiredDisplayableId), parent);
                    }
                    else
                    {
                        // The user id is passed as a required identifier, so the sign-in must be
                        // for that account.
                        authResult = await authContext.AcquireTokenAsync(graphResourceUri, clientId, returnUri, parent, new UserIdentifier(userid, UserIdentifierType.RequiredDisplayableId));
                    }
    
                }
                else
                {
                    authResult = await authContext.AcquireTokenAsync(graphResourceUri, clientId, returnUri, parent);
                }


               
            }
            catch (Exception ee)
            {
                // Single fallback: one interactive attempt with the same userid hint, on whichever
                // context is current at this point.
                try
                {
                    authResult = await authContext.AcquireTokenAsync(graphResourceUri, clientId, returnUri, parent, new UserIdentifier(userid, UserIdentifierType.RequiredDisplayableId));
                }
                catch (Exception)
                {
                    // Reports the first failure's message, not the fallback's.
                    return new User { error = ee.Message };
                }
            }

            //Retreive the user profile
            try
            {
                string _url = "https://graph.microsoft.com/v1.0/me";
                using HttpClient client = new HttpClient();
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, _url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);
                HttpResponseMessage response = await client.SendAsync(request);
                // A non-success status throws here, and the catch turns it into an error result.
                response.EnsureSuccessStatusCode();
                userObject = JObject.Parse(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ee)
            {
                return new User { error = ee.Message };
            }

            // Absent or null JSON fields cast to null strings; telephoneNumber alone falls back to
            // "Not Listed.".
            return new User { displayName = (string)userObject["displayName"], givenName = (string)userObject["givenName"], surname = (string)userObject["surname"], userPrincipalName = (string)userObject["userPrincipalName"],telephoneNumber=(string)userObject["telephoneNumber"]??"Not Listed." };

        }

        /// <summary>
        /// Returns "Ok to log out" on success or the exception message if clearing the cache fails.
        /// </summary>
        public static string SignOut()
        {
            string output = "Ok to log out";
            try
            {
                //The AuthenticationContext is ADALs primary class,  
                //which we will use to clear token cache 
                AuthenticationContext authContext = new AuthenticationContext(logoutAuthority);
                authContext.TokenCache.Clear();
            }

            catch (Exception ee)
            {
                output = ee.Message;
            }
            return output;
        }
        #endregion

    }


    /// <summary>
    /// Login fills either the profile fields or error, not both.
    /// </summary>
    public class User
    {
        public string displayName { get; set; }
        public string userPrincipalName { get; set; }
        public string givenName { get; set; }
        public string surname { get; set; }
        public string telephoneNumber { get; set; }
        public string error { get; set; }


    }
}
