using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;

namespace SolroDex.Models
{
    //WebView 預載服務
    [Service]
    public class Preloading : Service
    {
        public static void startHideService(Context context)
        {
            context.StartService(new Intent(context, typeof(Preloading)));
        }

        public static void stopHideService(Context context)
        {
            context.StopService(new Intent(context, typeof(Preloading)));
        }

        public override void OnCreate()
        {
            base.OnCreate();
            //先載入網頁引擎
            new WebView(this);
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}
