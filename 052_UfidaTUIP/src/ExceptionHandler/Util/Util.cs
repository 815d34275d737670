using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Text;

namespace Ufida.T.UIP.ExceptionHandler.Util
{
    internal class Util
    {
        internal static string GetRelationPath()
        {
            Regex ereg = new Regex("^https?://[^/]+/([^?]*).aspx");
            string url = HttpContext.Current.Request.Url.ToString();
            // Without a match the group is empty, so splitting gives one part, the level is -1 and
            // the loop adds nothing.
            int jsLevel = ereg.Match(url).Groups[1].Value.Split('/').Length - 2;

            StringBuilder path = new StringBuilder();

            for (int i = 0; i < jsLevel; i++)
            {
                path.Append("../");
            }
            return path.ToString();
        }
    }
}
