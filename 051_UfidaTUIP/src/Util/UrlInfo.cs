using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections.Specialized;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// this used to record and organize the urlinfo
    /// </summary>
    public class UrlInfo
    {
        public string Url;
        public NameValueCollection QueryString;

        /// <summary>
        /// construct urlinfo object with url
        /// </summary>
        /// <param name="url"></param>
        public UrlInfo(string url)
        {

            // The dot before "aspx?" matches any character and "x" is optional, so both .asp and
            // .aspx addresses split; greedy (.*) takes the last such match. With no match both
            // groups are empty and Url becomes "".
            Regex r = new Regex(@"(.*.aspx?)(.*)");
            // Input may arrive HTML-encoded, e.g. "&amp;" between parameters, so it is decoded
            // before matching.
            Match ma = r.Match(HttpUtility.HtmlDecode(url));//串掉是html编码
            this.Url = ma.Groups[1].Value;
            this.QueryString = HttpUtility.ParseQueryString(ma.Groups[2].Value);
        }

        public override string ToString()
        {
            // Always adds "?", even when the query string is empty.
            return this.Url + "?" + this.QueryString.ToString();
        }
        /// <summary>
        /// 取页面文件的相对定位路径
        /// </summary>
        /// <returns></returns>
        public static string GetRelationPath()
        {
            // Only absolute http or https addresses ending in .aspx match; otherwise the group is
            // empty.
            Regex r = new Regex(@"^https?://[^/]+/([^?]*).aspx");

            string s = HttpContext.Current.Request.Url.ToString();
            int count = r.Match(s).Groups[1].Value.Split('/').Length - 2;//倒数第一个是当前的文件

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                builder.Append(@"../");
            }
            return builder.ToString();
        }
    }
}
