using System;
using System.IO;

namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>程序的路径。</summary>
    public static class Constants
    {
        /// <summary>程序根目录下的路径（"/resource/x.resx" 之类）。</summary>
        public static string getAbsolutePath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/', '\\'));
        }
    }
}
