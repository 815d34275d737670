// Stand-in (037): platform types of Ufida.T.EAP.Interface.BasicInfo that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface.BasicInfo
{
    public enum ArchivesEnum
    {
        Enum
    }
    public enum ClassTypeEnum
    {
        BizControl
    }
    public interface IFindDataService
    {
        int GetGridPageSizeParam(string userId, string gridName, int defaultPageSize);
        void UpdateGridPageSizeParam(string userId, string gridName, int pageSize);
    }

    public interface IVoucherDesignService
    {
        dynamic GetFreeItemInfoByName(params object[] args);
    }
}
