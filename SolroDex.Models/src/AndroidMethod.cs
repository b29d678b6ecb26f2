using Android.App;
using Android.Webkit;

namespace SolroDex.Models
{
    //網頁的 JavaScript 介面
    public class AndroidMethod : Java.Lang.Object
    {
        public AndroidMethod(Activity activity)
        {
        }

        public AndroidMethod(Activity activity, WebView webview)
        {
        }
    }
}
