// Stand-in (037): platform types of Ufida.T.SM.Upgrade.Interface.UpgradeRecord that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Upgrade.Interface.UpgradeRecord
{
    public class DefragItem
    {
        public dynamic Table { get; set; }
        public dynamic IndexName { get; set; }
    }

    public interface IDTODictService
    {
        dynamic getDtos(params object[] args);
    }

    public interface IManagement
    {
        System.Data.DataTable GetIndexFragmentation(string dsName);
        bool IndexFragmentation(string dsName, List<DefragItem> items);
    }

    public interface ITHdConfig
    {
        void CreateConfigInfo(System.Collections.Hashtable configInfos, System.Collections.Hashtable varsHs);
    }
}
