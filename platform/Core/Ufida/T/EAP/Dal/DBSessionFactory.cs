using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Dal
{
    /// <summary>
    /// Opens sessions on a data source. The data sources are SQLite files of the SQL stand-in in the
    /// folder the DataFolder setting names; a new file gets the tables of the schema files, then the rows every account
    /// holds from its start (schema/presets).
    /// </summary>
    public static class DBSessionFactory
    {
        /// <summary>The system (control) data source.</summary>
        public const string SystemDataSource = "CALVERIXSystem";

        static DBSessionFactory()
        {
            SqlStandIn.DataFolder = Ufida.T.Platform.Settings.DataFolder;
            SqlStandIn.Schema = SchemaScripts;
        }

        /// <summary>A session on the current user's account data source (the system one without a user).</summary>
        public static DBSession getDBSession()
        {
            UserInfo user = TPContext.Current.User;
            return getDBSession(user != null && !string.IsNullOrEmpty(user.DataSource) ? user.DataSource : SystemDataSource);
        }

        public static DBSession getDBSession(string dsName)
        {
            return new DBSession(string.IsNullOrEmpty(dsName) ? SystemDataSource : dsName);
        }

        /// <summary>A session on the database of a SQL Server named by its address and login.</summary>
        public static DBSession getDBSession(Ufida.T.EAP.Dict.DBType dtype, string server, string dbName, string user, string password)
        {
            return new DBSession(dbName, DBConnectionFactory.getConnectionString(dtype.ToString(), server, dbName, user, password));
        }

        /// <summary>A session of the user-controlled transaction: on the current user's account, as getDBSession().</summary>
        public static DBSession getUserCtrlTranSession()
        {
            DBSession session = getDBSession();
            session.UserCtrlTran = true;
            return session;
        }

        public static DBSession getUserCtrlTranSession(string dsName)
        {
            DBSession session = getDBSession(dsName);
            session.UserCtrlTran = true;
            return session;
        }

        /// <summary>Points the data sources at another folder (a test's own data).</summary>
        public static void UseDataFolder(string folder)
        {
            SqlStandIn.DataFolder = folder;
            SqlStandIn.Reset();
        }

        private static IEnumerable<string> SchemaScripts()
        {
            Assembly assembly = typeof(DBSessionFactory).Assembly;
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")).OrderBy(n => n.Contains(".schema.presets.")).ThenBy(n => n))
            {
                using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    yield return reader.ReadToEnd();
                }
            }
        }
    }
}
