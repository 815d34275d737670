using System;
using System.Collections;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.Upgrade.Interface.UpgradeRecord;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 硬件配置（plainest form）: the server sizes of SM_HdConfig in the system data source, each for up to its number of online
    /// users, internet users and daily voucher level; the smallest that holds the load given (else the largest) is the advice.
    /// </summary>
    public class THdConfigService : ITHdConfig
    {
        /// <summary>Adds the advised cpu, memory and disk to varsHs (no sizes kept: nothing).</summary>
        public void CreateConfigInfo(Hashtable configInfos, Hashtable varsHs)
        {
            DataRow[] sizes = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource)
                .findDataTable("select * from SM_HdConfig order by onlineUserNum,onlineInternetUserNum,voucherNumPerDayLevel").Select();
            DataRow size = sizes.FirstOrDefault(r => new[] { "onlineUserNum", "onlineInternetUserNum", "voucherNumPerDayLevel" }
                .All(c => Convert.ToInt32(r[c]) >= Convert.ToInt32(configInfos[c]))) ?? sizes.LastOrDefault();
            if (size != null)
            {
                foreach (string c in new[] { "cpu", "memory", "disk" })
                {
                    varsHs[c] = Convert.ToString(size[c]);
                }
            }
        }
    }
}
