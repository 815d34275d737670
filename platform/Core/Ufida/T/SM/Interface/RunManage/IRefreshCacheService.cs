// Stand-in (037): platform types of Ufida.T.SM.Interface.RunManage that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.RunManage
{
    public interface IRefreshCacheService
    {
        dynamic DeleteCache(params object[] args);
        dynamic UpdateCache(params object[] args);
        dynamic ClearAllException(params object[] args);
        dynamic RefreshTaskTime(params object[] args);
        dynamic Remove(params object[] args);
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
