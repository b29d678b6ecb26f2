using Android.App;

namespace SolroDex.Models
{
    //頁面基底類別
    public class BaseActivity : Activity
    {
    }
}
