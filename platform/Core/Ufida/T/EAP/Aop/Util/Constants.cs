using System;
using System.IO;

namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>程序的目录：BaseFilePath 为网站目录（设置 BaseFilePath），其余路径相对于它</summary>
    public static class Constants
    {
        public static string BaseFilePath
        {
            get
            {
                string path = Ufida.T.Platform.Settings.Get("BaseFilePath", AppDomain.CurrentDomain.BaseDirectory);
                return path.EndsWith("/") || path.EndsWith("\\") ? path : path + "/";
            }
        }

        /// <summary>相对于网站目录的路径（开头的 "/" 也相对），保留结尾的分隔符</summary>
        public static string getAbsolutePath(string relativePath)
        {
            string path = Path.GetFullPath(Path.Combine(BaseFilePath, relativePath.TrimStart('/', '\\')));
            return relativePath.EndsWith("/") || relativePath.EndsWith("\\") ? path.TrimEnd('/') + "/" : path;
        }
    }
}
