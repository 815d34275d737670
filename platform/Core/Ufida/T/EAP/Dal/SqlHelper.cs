using System.Data;
using System.Data.SqlClient;

namespace Ufida.T.EAP.Dal
{
    public static class SqlHelper
    {
        /// <summary>A parameter "@name" with the value (the code passes the name without "@").</summary>
        public static IDataParameter getParameter(string name, object value)
        {
            return new SqlParameter(name.StartsWith("@") ? name : "@" + name, value ?? System.DBNull.Value);
        }
    }
}
