using Android.App;

namespace SolroDex.Models
{
    public static class GetStr
    {
        //依名稱取得字串資源
        public static string GetStrByRes(string name)
        {
            var context = Application.Context;
            return context.GetString(context.Resources.GetIdentifier(name, "string", context.PackageName));
        }
    }
}
