using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 零售的开放用户（plainest form）: the system option OpenUser, one of the users of eap_user; an account's BC retail is its option, the CC app
    /// a purchase (not opened). The other retail calls
    /// answer as the registry's stand-in does.
    /// </summary>
    public class SMRetailService : ISMRetailService
    {
        private readonly ISMRetailService standIn = (ISMRetailService)Ufida.T.Stubs.ServiceStandIn.Create(typeof(ISMRetailService));

        public string GetOpenUser()
        {
            return new SystemOptionService().GetValue("OpenUser");
        }

        /// <summary>The users the open user can be changed to: all of eap_user.</summary>
        public List<string> GetChangeUsers()
        {
            return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findDataTable("select name from eap_user order by id").Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToList();
        }

        /// <summary>Makes a user of eap_user the open user; another name changes nothing (false).</summary>
        public bool ChangeOpenUser(string userName)
        {
            if (!GetChangeUsers().Contains(userName))
            {
                return false;
            }
            new SystemOptionService().Update("OpenUser", userName);
            return true;
        }

        /// <summary>The CC app (smart retail, expense, self-delivery) is a cloud app bought online: no purchase is held here (not opened).</summary>
        public bool IsOpenCCApp(string dsName) { return false; }
        public dynamic BatchSyncPrinterById(params object[] args) { return standIn.BatchSyncPrinterById(args); }
        public dynamic ClearDomainNameCache(params object[] args) { return standIn.ClearDomainNameCache(args); }
        public dynamic BatchSyncPrinter(params object[] args) { return standIn.BatchSyncPrinter(args); }
        /// <summary>Whether the account of data source dsName has opened the BC retail: its option OpenBCRetailStatus set ("1" or true, as SCMOption reads it).</summary>
        public bool IsOpenBCRetailByDsName(string dsName)
        {
            string value = Convert.ToString(Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccValue(dsName, "OpenBCRetailStatus"));
            return value == "1" || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }
        public dynamic UpdateTaxNo(params object[] args) { return standIn.UpdateTaxNo(args); }
    }
}
