// Stand-in (037): platform types of Ufida.T.SM.Interface.RunManage that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.RunManage
{
    /// <summary>刷新缓存（RefreshCacheUIP）：数据缓存与功能使用日志</summary>
    public interface IRefreshCacheService
    {
        void DeleteCache(string key);
        void UpdateCache(string key);
        void ClearAllException(string lockTime, string version);
        void RefreshTaskTime(string where);
        void Remove(string where);
    }

    /// <summary>打包：把 FileNamesToZIP 的文件（各以其文件名）压成 FileNameZipped（它们所在的目录是 FolderToZIP）</summary>
    public class ZIPPER : Ufida.T.SM.DBServerOperator.Util.ZipUtility
    {
        public string FolderToZIP { get; set; }
        public bool ZipFiles() { return ZipFiles(null); }
        public void Dispose() { }
    }
}
