/*
 * Rejects file names that could reach outside a folder: any ".." or a rooted path throws
 * PlatformException, while a null name passes.
 */
using System.IO;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.Utils.Security
{
    public static class RequestChecker
    {
        /// <summary>文件名带上级目录（../ 或绝对路径）时拒绝</summary>
        public static void CheckIfFileNamePenetrate(string fileName)
        {
            if (fileName != null && (fileName.Contains("..") || Path.IsPathRooted(fileName))) throw new PlatformException("非法的文件名：" + fileName);
        }
    }
}
