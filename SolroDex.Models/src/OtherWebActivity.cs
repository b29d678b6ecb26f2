using Android.App;
using Android.OS;
using Android.Webkit;

namespace SolroDex.Models
{
    [Activity(Label = "OtherWebActivity")]
    public class OtherWebActivity : BaseActivity
    {
        public static WebView webview;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.otherWeb);

            webview = FindViewById<WebView>(Resource.Id.webview);
            webview.Settings.JavaScriptEnabled = true;
            webview.AddJavascriptInterface(new AndroidMethod(this, webview), "AndroidMethod");
            webview.LoadUrl(Intent.GetStringExtra("url"));
        }
    }
}
