/*
 * Reads and writes named text options in the system data source. Each call opens its own session
 * and closes it in a finally block.
 */
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.Service
{
    /// <summary>系统选项（plainest form）: name/value rows of eap_SystemOption in the system data source; an option not set reads "".</summary>
    public class SystemOptionService : ISystemOptionService
    {
        public string GetValue(string name)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                // A missing row gives a null scalar, and Convert.ToString(null) returns an empty
                // string; that is how an unset option reads as empty.
                return System.Convert.ToString(session.executeScalar("select cValue from eap_SystemOption where cName=@name", new SqlParameter("@name", name)));
            }
            finally
            {
                session.close();
            }
        }

        public void Update(string name, string value)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                // Deleting and then inserting makes Update act as an upsert that leaves one row
                // per name. A null value is stored as an empty string.
                session.executeNonQuery("delete from eap_SystemOption where cName=@name", new SqlParameter("@name", name));
                session.executeNonQuery("insert into eap_SystemOption(cName,cValue) values(@name,@value)", new SqlParameter("@name", name), new SqlParameter("@value", value ?? ""));
            }
            finally
            {
                session.close();
            }
        }
    }
}
