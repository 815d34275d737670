using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.SM
{
    /// <summary>The current account's attached information: its company name first (EAP_Account).</summary>
    public class AccountHandler
    {
        public string[] GetAttachInfo()
        {
            object name = DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select CompanyName from EAP_Account where DsName=@ds", new SqlParameter("@ds", TPContext.Current.User.DataSource));
            return new[] { name == null ? string.Empty : name.ToString() };
        }
    }
}
