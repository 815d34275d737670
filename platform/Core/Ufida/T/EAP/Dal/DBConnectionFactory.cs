using System.Data.SqlClient;

namespace Ufida.T.EAP.Dal
{
    /// <summary>Connection strings of SQL Server databases named by server, database and login.</summary>
    public static class DBConnectionFactory
    {
        public static string getConnectionString(string dbType, string server, string dbName, string user, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? "";
            builder.InitialCatalog = dbName ?? "";
            builder.UserID = user ?? "";
            builder.Password = password ?? "";
            return builder.ConnectionString;
        }
    }
}
