using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.SM.PosManage.Interface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// POS 管理（plainest form）: the accounts' registered POS terminals (SM_Pos in the system data source: account, store, code,
    /// state Encrypted / Logoffed, when it changed).
    /// </summary>
    public class PosManageService : IPosManage
    {
        private static DBSession getDBSession() { return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource); }

        public UFTable GetAccounts()
        {
            return getDBSession().findTable("select cAcc_Num as AccountNum,cAcc_Name as AccountName,DsName,cState from EAP_Account order by cAcc_Num");
        }

        /// <summary>The stores that have terminals (of the account; none given: of all).</summary>
        public UFTable GetStores(string account)
        {
            return getDBSession().findTable("select distinct StoreId as Id,StoreCode as Code,StoreName as Name from SM_Pos where (@acc='' or AccountNum=@acc) order by StoreCode",
                new SqlParameter("@acc", account ?? ""));
        }

        /// <summary>The terminals that the account, store and state given (each may be empty) pick.</summary>
        public UFTable GetPoss(string account, string store, string status)
        {
            return getDBSession().findTable("select p.ID,a.cAcc_Name as AccountName,p.StoreName,p.PosCode,case p.State when 'Logoffed' then '已注销' else '已加密' end as Status,p.Updated,p.ActivateCode"
                + " from SM_Pos p left join EAP_Account a on a.cAcc_Num=p.AccountNum where (@acc='' or p.AccountNum=@acc) and (@store='' or p.StoreId=@store) and (@state='' or p.State=@state) order by p.ID",
                new SqlParameter("@acc", account ?? ""), new SqlParameter("@store", store ?? ""), new SqlParameter("@state", status ?? ""));
        }

        /// <summary>Logs off the terminals of the ids given ("1,2").</summary>
        public void Logoff(string ids)
        {
            foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                getDBSession().executeNonQuery("update SM_Pos set State='Logoffed',Updated=@now where ID=@id", new SqlParameter("@now", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@id", id.Trim()));
            }
        }
    }
}
