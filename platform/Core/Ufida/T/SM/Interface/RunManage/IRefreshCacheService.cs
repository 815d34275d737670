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

    public class ZIPPER
    {
        public dynamic FolderToZIP { get; set; }
        public dynamic FileNamesToZIP { get; set; }
        public dynamic FileNameZipped { get; set; }
        public dynamic ZipFiles(params object[] args) { return null; }
        public dynamic Dispose(params object[] args) { return null; }
    }
}
