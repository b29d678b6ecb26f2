/*
 * Shows the bundled success page in portrait and hands it the scanned uuid from the "uuid" extra.
 * The uuid is wrapped into a SetUUID('…') script string, and that string is given to
 * HybridWebViewClient_No. The hide service started in OnCreate is stopped in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using static Android.Webkit.WebView;

namespace SolroDex.Models
{
    [Activity(Label = "ScanSuActivity")]
    public class ScanSuActivity : BaseActivity
    {
        WebView webview;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.scanSuccessful);

            // Paired with stopHideService in OnDestroy, so the service runs only while this screen
            // exists.
            Preloading.startHideService(this);

            //強制頁面直向
            RequestedOrientation = ScreenOrientation.Portrait;

            webview = FindViewById<WebView>(Resource.Id.webview);
            var webSettings = webview.Settings;
            webSettings.SetSupportZoom(true);
            webSettings.JavaScriptEnabled = true;
            webSettings.DomStorageEnabled = true;

            string uuid = Intent.GetStringExtra("uuid");

            webview.LoadUrl("file:///android_asset/HTML/bcSuccess.html");
            // For example, uuid ab12 gives SetUUID('ab12'). Single quotes and escaped non-ASCII
            // characters keep the value a single string literal.
            string msg = "SetUUID(" + JsonConvert.ToString(uuid, '\'', StringEscapeHandling.EscapeNonAscii) + ")";
            webview.SetWebViewClient(new HybridWebViewClient_No(msg));
            // Exposes the page's native bridge under the name "AndroidMethod", built with this
            // activity and its web view.
            webview.AddJavascriptInterface(new AndroidMethod(this, webview), "AndroidMethod");
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Preloading.stopHideService(this);
        }
    }
}
