/*
 * Two static helpers: an MD5 digest of UTF-8 text as lowercase hex, and a best-effort flush of the
 * local DNS cache by running ipconfig.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace Ufida.T.EAP.NetJoin.Utility
{
    public static class TSecurity
    {
        /// <summary>UTF-8 文本的 MD5，32 位小写十六进制</summary>
        public static string MD5(string text)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter yields pairs joined by dashes, so the dashes are removed and the
                // result lowercased into 32 hex characters.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }
    }

    public static class LocalNetWorkHelper
    {
        /// <summary>清空本机 DNS 缓存（Windows 的 ipconfig /flushdns；别的系统没有这个命令，不做事）</summary>
        public static void FlshDNS()
        {
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo("ipconfig", "/flushdns") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    // Waits at most five seconds; a failure to start the process is swallowed by
                    // the empty catch.
                    p.WaitForExit(5000);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
