/*
 * Reads the company name and image path of the account whose DsName is the current user's data
 * source.
 */
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.SM
{
    /// <summary>The current account's attached information: its company name, then its logo's path (EAP_Account).</summary>
    public class AccountHandler
    {
        public string[] GetAttachInfo()
        {
            DataTable dt = DBSessionFactory.getDBSession("CALVERIXSystem").findDataTable("select CompanyName,ImagePath from EAP_Account where DsName=@ds", new SqlParameter("@ds", TPContext.Current.User.DataSource));
            // When no row matches, two empty strings are returned; when several match, the first
            // row is used.
            return dt.Rows.Count == 0 ? new[] { string.Empty, string.Empty } : new[] { dt.Rows[0]["CompanyName"].ToString(), dt.Rows[0]["ImagePath"].ToString() };
        }
    }
}
