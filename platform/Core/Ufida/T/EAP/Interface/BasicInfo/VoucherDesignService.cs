using System;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Interface.BasicInfo
{
    /// <summary>The free items of the account (plainest form): the rows of eap_FreeItem (name, title, MaxLength).</summary>
    public class VoucherDesignService : IVoucherDesignService
    {
        /// <summary>The free item of that name (freeitem1 ...); none: null.</summary>
        public FreeItemInfo GetFreeItemInfoByName(string name)
        {
            DataTable t = DBSessionFactory.getDBSession().findDataTable("select name,title,MaxLength from eap_FreeItem where name=@p0", new SqlParameter("@p0", name ?? ""));
            return t.Rows.Count == 0 ? null : new FreeItemInfo { Name = Convert.ToString(t.Rows[0]["name"]), Title = Convert.ToString(t.Rows[0]["title"]), MaxLength = Convert.ToInt32(t.Rows[0]["MaxLength"]) };
        }
    }
}
