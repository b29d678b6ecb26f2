/*
 * Hosts the bundled password-update page in a JavaScript-enabled web view with the AndroidMethod
 * bridge. The "type" extra decides whether the user may leave. With "1", both the back image and
 * the hardware back button only show the upForce message. Otherwise either one closes the screen.
 * The hide service starts on create but is stopped on destroy only when type is not "1".
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using static Android.Webkit.WebView;

namespace SolroDex.Models
{
    [Activity(Label = "UpdatePwdActivity")]
    public class UpdatePwdActivity : BaseActivity
    {
        /// <summary>
        /// "1" marks a forced update. It is null until read from the intent near the end of
        /// OnCreate.
        /// </summary>
        string type;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.updatePwdWeb);

            Preloading.startHideService(this);

            //強制頁面直向
            RequestedOrientation = ScreenOrientation.Portrait;

            WebView webview = FindViewById<WebView>(Resource.Id.webview);
            var webSettings = webview.Settings;


            FindViewById<TextView>(Resource.Id.tv_update).Text = GetStr.GetStrByRes("upBtn");
            // The handler reads the type field only when clicked, so it already sees the value
            // assigned later in OnCreate.
            FindViewById<ImageView>(Resource.Id.upBack).Click += (s, e) =>
            {
                if (type == "1")
                {
                    Toast.MakeText(this, GetStr.GetStrByRes("upForce"), ToastLength.Long).Show();
                }
                else
                {
                    Finish();
                }
            };

            webSettings.JavaScriptEnabled = true;
            webSettings.DomStorageEnabled = true;
            webview.AddJavascriptInterface(new AndroidMethod(this), "AndroidMethod");
            webview.SetWebViewClient(new WebViewClient());
            webview.LoadUrl("file:///android_asset/HTML/UpdatePwd.html");

            type = Intent.GetStringExtra("type");

        }
        public override void OnBackPressed()
        {
            // Same rule as the back image: with type "1" the press is swallowed, so the page
            // itself must finish the activity.
            if (type == "1")
            {
                Toast.MakeText(this, GetStr.GetStrByRes("upForce"), ToastLength.Long).Show();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // With type "1" the hide service is left running and the upForce message is shown
            // instead.
            if (type == "1")
            {
                Toast.MakeText(this, GetStr.GetStrByRes("upForce"), ToastLength.Long).Show();
            }
            else
            {
                Preloading.stopHideService(this);
            }
        }
    }


}
