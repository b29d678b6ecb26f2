// Does the host's part, Android's and the MFA caller's, one command a line.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using MFA;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.IdentityModel.Clients.ActiveDirectory.Extensibility;
using Newtonsoft.Json;
using SolroDex;
using ZXing.Mobile;

public static class Host
{
    public static async Task Main()
    {
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var words = line.Split(' ');
            switch (words[0])
            {
                case "login":
                    Console.WriteLine(JsonConvert.SerializeObject(await mfa.Login(new PlatformParameters(PromptBehavior.Auto, new Browser()), words.Length > 1 ? words[1] : "")));
                    break;
                case "signout":
                    Console.WriteLine(mfa.SignOut());
                    break;
                case "start":
                    var intent = new Intent(Application.Context, typeof(Resource).Assembly.GetType("SolroDex.Models." + words[1], true));
                    foreach (var extra in words[2..]) intent.PutExtra(extra.Split('=')[0], extra.Split('=', 2)[1]);
                    Application.Context.StartActivity(intent);
                    break;
                case "back":
                    Activity.Stack[^1].OnBackPressed();
                    break;
                case "tap":
                    Activity.Stack[^1].FindViewById<View>((int)typeof(Resource.Id).GetField(words[1]).GetValue(null)).Tap();
                    break;
                case "camera":
                    ZXingScannerFragment.Picture = words.Length > 1 ? words[1] : null;
                    break;
            }
        }
    }
}

// The person's browser: on the sign-in page the person types their account unless the page has it.
public class Browser : ICustomWebUi
{
    public async Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri)
    {
        Console.WriteLine("sign-in page: " + authorizationUri.Host);
        var url = authorizationUri.ToString();
        if (!url.Contains("login_hint="))
        {
            Console.Write("account: ");
            url += "&login_hint=" + Uri.EscapeDataString(Console.ReadLine());
        }
        using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        return (await client.GetAsync(url)).Headers.Location;
    }
}
