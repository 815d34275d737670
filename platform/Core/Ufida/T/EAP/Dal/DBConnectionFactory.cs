using System.Data.SqlClient;

namespace Ufida.T.EAP.Dal
{
    /// <summary>自己打开 SqlConnection 的代码所用的 SQL Server 连接串（设置 SqlServer，指向本机）</summary>
    public static class DBConnectionFactory
    {
        public static string getConnectionString(string dsName)
        {
            return "Data Source=" + Ufida.T.Platform.Settings.Get("SqlServer", "127.0.0.1") + ";Initial Catalog=" + dsName + ";Integrated Security=SSPI;Connect Timeout=3";
        }

        /// <summary>The connection string of a database named by server, database and login.</summary>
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
