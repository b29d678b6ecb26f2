using Android.Content;
using System.Net.Http;

namespace SolroDex.Models
{
    /// <summary>
    /// 語系類別 enum
    /// </summary>
    public enum LanguageType
    {
        ///簡中
        zn_rcn,

        //繁體
        zn_rtw,
        
        //英文
        en_rus
    }

}
