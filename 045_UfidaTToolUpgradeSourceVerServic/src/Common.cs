/*
 * Holds the shared connection settings, database names and version strings that the upgrade steps
 * read and write, and runs the backup, version and script operations against SQL Server. The
 * static fields and the two open connections must be set before these methods run. BakSysDataExist
 * and BakDataExist decide from versions and any existing copy whether a backup is wanted.
 * BackupSysData and BackupData use DiskSpaceForm to choose a location through filePath, back up
 * the live database to a .bak file, run UpGradeVer.sql through osql and restore the file as a
 * separate database under the backup name. SetNewVer records a version string in the live data
 * database, and CurrentInitialCatalog selects which database each SqlExec run targets.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Ufida.T.Tool.Upgrade.SourceVer.Service
{
	public class Common
	{
        /// <summary>
        /// Both connections must already be open when the backup, check and version methods use
        /// them; those methods create their commands on one of them and never open it themselves.
        /// </summary>
        public static SqlConnection DataDbConnection;
        public static SqlConnection SystemDbConnection;

        public static string CurrentInitialCatalog; //当前执行脚本的数据库名称
        public static string DataDbInitialCatalog; //数据库名称
        public static string SystemDbInitialCatalog; 

        public static string BakDataDbInitialCatalog; //备份数据库名称
        public static string BakSystemDbInitialCatalog;
            
        /// <summary>
        /// Backup file path chosen by DiskSpaceForm, of which only the directory is used. An empty
        /// value after the disk check means the space check failed or was cancelled, and the backup
        /// methods then throw.
        /// </summary>
        public static string filePath = "";
            
        /// <summary>
        /// Server and SQL login used both for new connections in OpenConn and on the osql command
        /// line in SqlExec.
        /// </summary>
        public static string DataSource;   
        public static string UserId;
        public static string Password;

        public static string AccountId;
        public static string AccountYear;

        /// <summary>
        /// Compared against "T3" and "T6" to pick which table, row and column hold the version in
        /// the backup and data databases.
        /// </summary>
        public static string SourceType;
        public static string BakupPrefix;
        public static string LastVer; //升级脚本版本

        public static string CurrentDataVer; //当前帐套库版本号
        public static string CurrentSysVer; //当前系统库版本号

        /// <summary>
        /// 升级xml文件存储路径
        /// </summary>
        public static string UpgradeXmlPath
        {
            // Computed once from the assembly location and cached in upgradexmlPath; the result
            // ends with a backslash so file names can be appended directly.
            get
            {
                if (!string.IsNullOrEmpty(upgradexmlPath))
                {
                    return upgradexmlPath;
                }
                upgradexmlPath = GetSqlDataRoot(new Common().GetType()) + "\\UpgradeXml\\";
                return upgradexmlPath;
            }
        }

        private static string upgradexmlPath = string.Empty;

        public static UpgradeDBType upgradeDbType; //当前升级的数据库文件

        public static bool IsSysUpGrade=false;

        public static bool IsDataUpGrade = false;

        /// <summary>
        /// Opens a fresh, non-pooled connection with a 120 second timeout only when the given one
        /// is null or closed; in any other state it is left as it is. Passing by ref lets the new
        /// object replace the caller's variable, so a shared static field can be passed directly.
        /// </summary>
        public static void OpenConn(ref SqlConnection DbConnection, string InitialCatalog)
        {
            if (DbConnection == null || DbConnection.State == System.Data.ConnectionState.Closed)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = DataSource;
                builder.InitialCatalog = InitialCatalog;
                builder.UserID = UserId;
                builder.Password = Password;
                builder.Pooling = false;
                builder.ConnectTimeout = 120;

                DbConnection = new SqlConnection(builder.ConnectionString);
                DbConnection.Open();
            }
        }
            
        /// <summary>
        /// Closes the connection but keeps the object, so a later OpenConn sees the Closed state
        /// and replaces it.
        /// </summary>
        public static void CloseConn(ref SqlConnection DbConnection)
        {
            if (DbConnection != null)
                DbConnection.Close();
        }

        /// <summary>
        /// Compares dotted version strings part by part, padding the shorter one with "0" parts, so
        /// "1.2" equals "1.2.0". Parts are compared as numbers when both parse as long, otherwise
        /// as strings, and the first unequal part decides; null acts like an empty string. Example:
        /// "10.1" against "9.5" compares 10 with 9 and returns a positive value.
        /// </summary>
        private static int CompareVer(string a, string b)
        {
            string[] x = (a ?? "").Split('.');
            string[] y = (b ?? "").Split('.');
            for (int k = 0; k < Math.Max(x.Length, y.Length); k++)
            {
                string sx = k < x.Length ? x[k] : "0";
                string sy = k < y.Length ? y[k] : "0";
                long nx, ny;
                int c = (long.TryParse(sx, out nx) && long.TryParse(sy, out ny)) ? nx.CompareTo(ny) : string.Compare(sx, sy);
                if (c != 0)
                    return c;
            }
            return 0;
        }

        /// <summary>
        /// Wraps a value in double quotes for the osql command line, turning embedded quotes into
        /// backslash-quote and null into an empty quoted pair.
        /// </summary>
        private static string QuoteArg(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Runs a SQL script file through osql.exe against CurrentInitialCatalog on DataSource, so
        /// callers must set CurrentInitialCatalog first. Output is read to the end before waiting
        /// for exit, which keeps the child from blocking on a full output pipe; the output is then
        /// discarded, so exceptions here come from starting or waiting on the process, not from
        /// errors the script reports.
        /// </summary>
        public static void SqlExec(string filename)
        {            
            try
            {
                System.Diagnostics.Process p;
                p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "osql.exe ";
                p.StartInfo.Arguments = "-U " + QuoteArg(UserId) + " -P " + QuoteArg(Password) + " -d " + QuoteArg(CurrentInitialCatalog) + " -S " + QuoteArg(DataSource) + " -i " + QuoteArg(filename) + " -t";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                p.Start();
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                p.Close();
            }
            catch (System.Exception er)
            {
                throw (er);
            }
        }

        /// <summary>
        /// Makes a copy of the live data database: checks disk space, backs up DataDbInitialCatalog
        /// to a .bak named after BakDataDbInitialCatalog in the chosen directory, then restores
        /// that file as a new database of the backup name. Progress is reported at 52, 55 and 60.
        /// </summary>
        public static void BackupData(ProgressDelegate UpGradeProgressEvent, ProgressInfo progressInfo)
        {
            progressInfo.Message = "正在进行磁盘空间检查。。。";
            progressInfo.ProgessValue = 52;
            UpGradeProgressEvent(progressInfo);

            // The form's constructor already compares the sizes and sets filePath when there is
            // room; the dialog is shown only so the user can pick another drive or cancel.
            DiskSpaceForm DiskSpaceForm = new DiskSpaceForm(DataDbConnection);
            if (!DiskSpaceForm.SizeIsEnough)
                DiskSpaceForm.ShowDialog();

            // An empty filePath stops the backup before anything is written.
            string backFileName = filePath;

            if (backFileName == "")
                throw new Exception("磁盘空间不够！");

            progressInfo.Message = "正在进行帐套数据库备份。。。";
            progressInfo.ProgessValue = 55;
            UpGradeProgressEvent(progressInfo);

            // Example: a chosen path E:\data\x.mdf and backup name B give E:\data\B.bak,
            // E:\data\B.mdf and E:\data\B.ldf.
            string fileDirectory = System.IO.Path.GetDirectoryName(backFileName);
            SqlCommand cmd = DataDbConnection.CreateCommand();
            // Backup and restore can run long, so the timeout is raised to 600 seconds;
            // BackupSysData keeps the default.
            cmd.CommandTimeout = 600;

            cmd.CommandText = "backup database @dbName to disk = @diskFile with format,name = @bakName";
            cmd.Parameters.AddWithValue("@dbName", DataDbInitialCatalog ?? "");
            cmd.Parameters.AddWithValue("@diskFile", fileDirectory + "\\" + BakDataDbInitialCatalog + ".bak");
            cmd.Parameters.AddWithValue("@bakName", BakDataDbInitialCatalog ?? "");
            cmd.ExecuteNonQuery();

            progressInfo.Message = "正在进行帐套数据库恢复。。。";
            progressInfo.ProgessValue = 60;
            UpGradeProgressEvent(progressInfo);
            // Running the script on the live database and ending sessions on the backup name may
            // fail here: any exception is swallowed and the restore still runs.
            try
            {
                CurrentInitialCatalog = DataDbInitialCatalog;
                SqlExec(UpgradeXmlPath + "UpGradeVer.sql");

                // The same SqlCommand is reused, so parameters are cleared before each new
                // statement and only that statement's values are sent.
                cmd.Parameters.Clear();
                cmd.CommandText = "exec p_killspid @dbName";
                cmd.Parameters.AddWithValue("@dbName", BakDataDbInitialCatalog ?? "");
                cmd.ExecuteNonQuery();
            }
            catch
            { 
            }

            // REPLACE overwrites an existing database of the backup name, and the MOVE clauses
            // give the two named logical files new physical paths so the copy does not share files
            // with the live database.
            cmd.Parameters.Clear();
            cmd.CommandText = "restore database @dbName from disk = @diskFile" +
                " with move 'Ufmodel' to @mdfFile,move 'Ufmodel_LOG' to @ldfFile,replace";
            cmd.Parameters.AddWithValue("@dbName", BakDataDbInitialCatalog ?? "");
            cmd.Parameters.AddWithValue("@diskFile", fileDirectory + "\\" + BakDataDbInitialCatalog + ".bak");
            cmd.Parameters.AddWithValue("@mdfFile", fileDirectory + "\\" + BakDataDbInitialCatalog + ".mdf");
            cmd.Parameters.AddWithValue("@ldfFile", fileDirectory + "\\" + BakDataDbInitialCatalog + ".ldf");
            cmd.ExecuteNonQuery();
         }

        /// <summary>
        /// Same sequence as BackupData for the system database on SystemDbConnection, reporting
        /// progress at 2, 5 and 10; here a failure of the script run or the session kill is not
        /// caught, so the restore is skipped.
        /// </summary>
        public static void BackupSysData(ProgressDelegate UpGradeProgressEvent, ProgressInfo progressInfo)
        {
            progressInfo.Message = "正在进行磁盘空间检查。。。";
            progressInfo.ProgessValue = 2;
            UpGradeProgressEvent(progressInfo);

            DiskSpaceForm DiskSpaceForm = new DiskSpaceForm(SystemDbConnection);
            if (!DiskSpaceForm.SizeIsEnough)
                DiskSpaceForm.ShowDialog();

            string backFileName = filePath;
            
            if (backFileName=="")
                throw new Exception("磁盘空间不够！");

            progressInfo.Message = "正在进行系统数据库备份。。。";
            progressInfo.ProgessValue = 5;
            UpGradeProgressEvent(progressInfo);

            string fileDirectory = System.IO.Path.GetDirectoryName(backFileName);
            SqlCommand cmd = SystemDbConnection.CreateCommand();
            cmd.CommandText = "backup database @dbName to disk = @diskFile with format,name = @bakName";
            cmd.Parameters.AddWithValue("@dbName", SystemDbInitialCatalog ?? "");
            cmd.Parameters.AddWithValue("@diskFile", fileDirectory + "\\" + BakSystemDbInitialCatalog + ".bak");
            cmd.Parameters.AddWithValue("@bakName", BakSystemDbInitialCatalog ?? "");
            cmd.ExecuteNonQuery();

            progressInfo.Message = "正在进行系统数据库恢复。。。";
            progressInfo.ProgessValue = 10;
            UpGradeProgressEvent(progressInfo);
            CurrentInitialCatalog = SystemDbInitialCatalog;
            SqlExec(UpgradeXmlPath + "UpGradeVer.sql");

            cmd.Parameters.Clear();
            cmd.CommandText = "exec p_killspid @dbName";
            cmd.Parameters.AddWithValue("@dbName", BakSystemDbInitialCatalog ?? "");
            cmd.ExecuteNonQuery();

            cmd.Parameters.Clear();
            cmd.CommandText = "restore database @dbName from disk = @diskFile" +
                " with move 'UfSystem' to @mdfFile,move 'UfSystem_LOG' to @ldfFile,replace";
            cmd.Parameters.AddWithValue("@dbName", BakSystemDbInitialCatalog ?? "");
            cmd.Parameters.AddWithValue("@diskFile", fileDirectory + "\\" + BakSystemDbInitialCatalog + ".bak");
            cmd.Parameters.AddWithValue("@mdfFile", fileDirectory + "\\" + BakSystemDbInitialCatalog + ".mdf");
            cmd.Parameters.AddWithValue("@ldfFile", fileDirectory + "\\" + BakSystemDbInitialCatalog + ".ldf");
            cmd.ExecuteNonQuery();
         }

        /// <summary>
        /// Returns false when no upgrade is needed, and then sets the backup name to the live
        /// database name. Otherwise it returns true, unless a matching backup exists and the user
        /// declines to overwrite it. Versions are compared by dot-separated parts, numerically
        /// where both parts are numbers, so "9.0" sorts before "10.0".
        /// </summary>
        public static bool BakSysDataExist()
        {
            if (CompareVer(LastVer, CurrentSysVer) <= 0) 
            { 
                BakSystemDbInitialCatalog = SystemDbInitialCatalog;
                return false;
            }

            SqlCommand cmd = SystemDbConnection.CreateCommand();
            cmd.CommandText = "Select count(*) From Master..sysdatabases where name=@name";
            cmd.Parameters.AddWithValue("@name", BakSystemDbInitialCatalog ?? "");
            // sysdatabases is searched by the backup name, so a count above zero means a database
            // of that name already exists on the server.
            int backupDbCount = (int)cmd.ExecuteScalar();

            bool makeBackup = true;
            // Only a T6 source reads the stored version from an existing backup; for any other
            // source an existing backup leaves makeBackup true. Any failure while opening or
            // querying is swallowed and also leaves it true, and the backup connection is closed
            // after the check.
            SqlConnection backupDbConnection = new SqlConnection();
            if (backupDbCount > 0)
            {
                try
                {
                    OpenConn(ref backupDbConnection, BakSystemDbInitialCatalog);

                    cmd = backupDbConnection.CreateCommand();
                    if (SourceType == "T6")
                    {
                        cmd.CommandText = "select cBatch from [UA_Upgradebatch] where iVer=8520  order by iindex desc";
                    
                        // Because of the descending order, ExecuteScalar returns cBatch from the
                        // row with the highest iindex, or null when no row matches.
                        string value = (string)cmd.ExecuteScalar();
                        if (value == LastVer)
                            //升级前要求备份，如果目标库已经存在重复备份，是否覆盖重新备份；如果选择不覆盖，则在创建新库的时候退出升级
                            if (MessageBox.Show("当前系统备份库已存在，是否覆盖重新备份？", "", MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                                makeBackup = false;
                    }
                }
                catch
                { }
            }
            CloseConn(ref backupDbConnection);
            return makeBackup;
        }

        /// <summary>
        /// Mirrors BakSysDataExist for the data database: returns false and reuses
        /// DataDbInitialCatalog as the backup name when no upgrade is needed, otherwise true unless
        /// an existing backup already holds LastVer and the user declines to overwrite it.
        /// </summary>
        public static bool BakDataExist()
        {
            if (CompareVer(LastVer,CurrentDataVer) <= 0)
            {
                BakDataDbInitialCatalog = DataDbInitialCatalog;
                return false;
            }

            bool makeBackup=true;

            SqlCommand cmd = DataDbConnection.CreateCommand();
            cmd.CommandText = "Select count(*) From Master..sysdatabases where name=@name";
            cmd.Parameters.AddWithValue("@name", BakDataDbInitialCatalog ?? "");
            int backupDbCount = (int)cmd.ExecuteScalar();
            if (backupDbCount > 0)
            {
                SqlConnection backupDbConnection = new SqlConnection();
                try
                {
                    OpenConn(ref backupDbConnection, BakDataDbInitialCatalog);
                    cmd = backupDbConnection.CreateCommand();
                    string cId="";
                    string colName ="";

                    // T3 and T6 keep the version in accinformation under different cId and column
                    // values; SetNewVer writes the same row, so the two methods must stay in step.
                    if (SourceType == "T3")
                    {
                        cId = "99";
                        colName = "cValue";
                    }
                    else
                        if (SourceType == "T6")
                        {
                            cId = "100";
                            colName = "ccaption";
                        }

                    cmd.CommandText = "select " + colName + " from accinformation where csysid='AA'  and cId='" + cId + "'";
                    string value = (string)cmd.ExecuteScalar();
                    // Closing before the message box means the connection is not held while
                    // waiting for the user; the catch closes it when a step fails.
                    CloseConn(ref backupDbConnection);

                    if (value == LastVer)
                        //升级前要求备份，如果目标库已经存在重复备份，是否覆盖重新备份；如果选择不覆盖，则在创建新库的时候退出升级
                        if (MessageBox.Show("当前帐套备份库已存在，是否覆盖重新备份？", "", MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                            makeBackup = false;
 
                }
                catch
                {
                    CloseConn(ref backupDbConnection);
                }
            }

            return makeBackup;
        } 
        
        /// <summary>
        /// Writes verNum into the version row of the live data database on DataDbConnection, the
        /// row BakDataExist reads from a backup copy. Only the value is a parameter; column and cId
        /// come from the fixed choices below.
        /// </summary>
        public static void SetNewVer(string verNum)
        {
            string cId="";
            string colName="";

            if (SourceType == "T3")
            {
                cId = "99";
                colName = "cValue";
            }
            else
                if (SourceType == "T6")
                {
                    cId = "100";
                    colName = "ccaption";
                }

            SqlCommand cmd = DataDbConnection.CreateCommand();
            cmd.CommandText = "update accinformation set " + colName + "=@verNum where csysid='AA'  and cId='" + cId + "'";
            cmd.Parameters.AddWithValue("@verNum", verNum ?? "");
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Derives a DBServer folder beside this assembly's folder and returns it lowercased apart
        /// from the appended name. A trailing server or appserver folder is cut off. Example:
        /// c:\prog\server\x.dll gives c:\prog\DBServer.
        /// </summary>
        public static string GetSqlDataRoot(System.Type type)
		{
			// Lowercasing before the suffix checks lets "\Server" and "AppServer" match too, and
			// leaves the whole returned path lowercase apart from the appended name.
			string strSqlDataRoot = type.Assembly.Location.ToLower();
			// Removes the assembly file name, leaving the folder with its trailing backslash.
			strSqlDataRoot = strSqlDataRoot.Substring(0, strSqlDataRoot.Length - type.Assembly.ManifestModule.Name.Length);

			if (strSqlDataRoot.EndsWith("\\"))
				strSqlDataRoot = strSqlDataRoot.Substring(0, strSqlDataRoot.Length - 1);

			// Only a folder named exactly server is removed here; the backslash left behind is
			// stripped by the next step.
			if (strSqlDataRoot.EndsWith("\\server"))
				strSqlDataRoot = strSqlDataRoot.Substring(0, strSqlDataRoot.Length - "server".Length);

			if (strSqlDataRoot.EndsWith("\\"))
				strSqlDataRoot = strSqlDataRoot.Substring(0, strSqlDataRoot.Length - 1);

			// appserver is matched without a leading backslash, so the separator before it stays.
			// Example: c:\prog\appserver\x.dll becomes c:\prog\ and then c:\prog\DBServer.
			if (strSqlDataRoot.EndsWith("appserver"))
				strSqlDataRoot = strSqlDataRoot.Substring(0, strSqlDataRoot.Length - "appserver".Length);

			if (strSqlDataRoot.EndsWith("\\"))
				strSqlDataRoot += "DBServer";
			else
				strSqlDataRoot += "\\DBServer";

			return strSqlDataRoot;
		}
	}     
}
