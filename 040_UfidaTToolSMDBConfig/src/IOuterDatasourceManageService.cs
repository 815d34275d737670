/*
 * Declares a contract with no implementation: most members take a database type, server, user and
 * password on every call instead of holding a connection, while others take a DBSession or DBInfo.
 * A few take only a table name or SQL text, so which database they reach depends on the
 * implementation. Results come back as Hashtable, string arrays, UFTable or DataTable values, and
 * the boolean members report the outcome.
 */
using System.Collections;
using System.Data;
using System.Net;
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Interface;

namespace Ufida.T.Tool.SM.DBConfig
{
    public interface IOuterDatasourceManageService
    {
        void excuteInitSql(string sql);
        string[] getServerDbs(DBType dtype,string server, string user, string password);
        void addDb(DBType dtype, string server, string dbName, string user, string password);
        void updateDb( DBType dtype, string server, string dbName, string user, string password);
        bool testDb(DBType dtype, string server, string dbName, string user, string password);
        /// <summary>
        /// Because error is passed by ref, the caller must assign it before the call, and the
        /// method can return false while also passing back a message.
        /// </summary>
        bool testSysDb(DBType dtype, string server, string dbName, string user, string password,ref string error);
        void ReConfigureSysProcedure(DBType dtype, string server, string user, string password);
        bool IsRdsServer(DBType dtype, string server, string dbName, string user, string password, ref string error);

        /// <summary>
        /// The two overloads differ in both input and result: this one takes an open DBSession and
        /// returns a Hashtable, while the next takes explicit credentials plus a where-clause
        /// string and returns table names as strings.
        /// </summary>
        Hashtable getDataBaseTables(DBSession session);
        string[] getDataBaseTables(DBType dtype,string server, string dbName, string user, string password,string wheresql);
        Hashtable getDataBaseTablesAndFields(DBType dtype,string server, string dbName, string user, string password);
        TableColumnInfo[] getTableColumns(DBType dtype,string server, string dbName, string user, string password, string tableName);
        UFTable getTableValues(string tableName, long pageSize);
        void deleteTable(string tableName);
        void dropDataBase(string dataBaseName,string server, string user, string password);
        void createDataBase(string dataBaseName,string server, string user, string password);
        UFTable GetDBServerConfigInfo();
        void UpdateDBServerConfigInfo(string strSql);
        bool ConnectTwoMachine(IPHostEntry localhost, IPHostEntry remoteHost);
        /// <summary>
        /// This overload takes host names as plain strings instead of IPHostEntry values.
        /// </summary>
        bool ConnectTwoMachine(string localhost,string  remoteHost);
        bool CreateCalverixSystemDB(bool isLocal, DBInfo dInfo);
        bool DropCALVERIXSystemDB(DBInfo dInfo);
        DataTable GetTable(string sql, DBInfo dbInfo);
        void ExecuteSql(DBInfo dbInfo, string file);
        /// <summary>
        /// The value is set as an int, but GetMsSqlMaxMemory returns a string, so callers that
        /// compare the two must parse the result.
        /// </summary>
        void SetMsSqlMaxMemory(DBInfo dInfo, int num);
        string GetMsSqlMaxMemory(DBInfo dInfo);
        void CreateAccount(BackupFileAdditionalInfo accountInfo);
        void ModifyTempdbSize(DBInfo con);
    }
}
