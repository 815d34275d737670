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
        FreeItemInfo GetFreeItemInfoByName(string name);
    }

    /// <summary>A free item (freeitem0..9) of the account: its title and the longest value it takes.</summary>
    public class FreeItemInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public int MaxLength { get; set; }
    }
}
