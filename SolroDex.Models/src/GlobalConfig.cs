namespace SolroDex.Models
{
    public static class GlobalConfig
    {
        //公司伺服器
        public static string ResourceUrl = "https://api.company.example/";
    }
}
