using Android.Webkit;

namespace SolroDex.Models
{
    //網頁載入完成後執行 js
    public class HybridWebViewClient_No : WebViewClient
    {
        string js;
        public HybridWebViewClient_No(string js)
        {
            this.js = js;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(js, null);
        }
    }
}
