/*
 * Builds SQLite database files for sync and reads them back. CreatSQLiteDB names a file after the
 * earlier previous timestamp and fills it table by table through TableQueryFactory query proxies.
 * It then renames the file with the newest timestamp found and keeps or discards it through
 * SyncFileInfo, returning the new max timestamps. CreateSqLiteDB writes a dictionary of UFTable
 * data into a named file and returns it zipped as bytes, while GenerateTable does the reverse,
 * unzipping bytes into the temp folder and loading each table into a DataTable. The build methods
 * share the single connection in ConSQLite and reset its connection string, so an instance works
 * on one file at a time.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Sync.DTO;
using Ufida.T.EAP.Utils;
using Ufida.T.EAP.Utils.CommonUtils;
using Ufida.T.SM.DBServerOperator.Util;

namespace Ufida.T.EAP.Sync.BE
{
	public class SqlListBE
	{
		private static ILog log = LogManager.GetLogger(typeof(SqlListBE));
		private SQLiteConnection _conSQLite;

		/// <summary>
		/// 参照对象的SQLite数据库连接
		/// </summary>
		public SQLiteConnection ConSQLite
		{
			// Created on first use with no connection string; each build sets ConnectionString
			// before opening it.
			get
			{
				if (this._conSQLite == null)
				{
					this._conSQLite = new SQLiteConnection();
				}
				return this._conSQLite;
			}
		}

		/// <summary>
		/// 生成sqlite数据库
		/// </summary>
		/// <param name="premaxts">上步生成的MAXTS</param>
		/// <param name="periodTables">期间表</param>
		/// <param name="acc_num">账套编号</param>
		/// <param name="deviceId">设备id</param>
		/// <param name="syncType">同步类型：01时间轴同步02基础数据7期间开同步</param>
		/// <param name="fileDir">数据库存储的文件夹</param>
		/// <param name="dbFullName">生成的数据库文件完整路径</param>
		/// <returns></returns>
		public string CreatSQLiteDB(string premaxts, List<SyncTableInfo> periodTables, int acc_num, string deviceId, string syncType, string fileDir, out string dbFullName)
		{
			// Passes no second timestamp and no open tables, and returns only the first element,
			// the new max timestamp.
			return this.CreatSQLiteDB(premaxts, string.Empty, periodTables, null, acc_num, deviceId, syncType, fileDir, out dbFullName)[0];
		}
		public string CreatSQLiteDB(string premaxts, List<SyncTableInfo> periodTables, int acc_num, string deviceId, string syncType, string fileDir)
		{
			string dbFullName = string.Empty;
			return this.CreatSQLiteDB(premaxts, periodTables, acc_num, deviceId, syncType, fileDir, out dbFullName);
		}
		public List<string> CreatSQLiteDB(string premaxts, string preOtherMaxTs, List<SyncTableInfo> periodTables, List<SyncTableInfo> openTables, int acc_num, string deviceId, string syncType, string fileDir, out string dbFullName)
		{
			SyncFileInfo fileInfo = new SyncFileInfo();
			dbFullName = string.Empty;
			// A 14-character timestamp; the fixed-length slices below depend on that width.
			string currentTime = DateTime.Now.ToString("yyyyMMddHHmmss");
			string tempPath = fileDir;
			// The file name is "<ts>-<time>.db", where ts is the smaller of the two previous
			// timestamps by string comparison. fileDir must end with a separator, because the name
			// is appended to it directly.
			tempPath = tempPath.Replace("\\", "/") + (string.IsNullOrEmpty(preOtherMaxTs) ? premaxts : ((string.Compare(premaxts, preOtherMaxTs) < 0) ? premaxts : preOtherMaxTs)) + "-" + currentTime + ".db";
			tempPath = tempPath.Replace("/", "\\");
			// The folder is everything before the last backslash of the path.
			int lastSlashPos = tempPath.LastIndexOf("\\");
			string dbpath = tempPath.Substring(0, lastSlashPos);
			if (!Directory.Exists(dbpath))
			{
				Directory.CreateDirectory(dbpath);
			}
			bool bfind = File.Exists(tempPath);
			string localMaxTs = premaxts;
			string localOtherMaxTs = preOtherMaxTs;
			string fileid = string.Empty;
			try
			{
				// An existing file is reused without creating a record, so fileid stays empty in
				// that case.
				if (!bfind)
				{
					SQLiteConnection.CreateFile(tempPath);
					// The last 34 characters are the file name: a 16-character timestamp, a
					// hyphen, the 14-character time and ".db" (16+1+14+3).
					fileid = fileInfo.InsertDBFileInfo(premaxts, string.Empty, this.FormatDateTime(currentTime), fileDir, tempPath.Substring(tempPath.Length - 34, 34), deviceId, syncType, acc_num, preOtherMaxTs, string.Empty);
				}
				SQLiteConnectionStringBuilder connstr = new SQLiteConnectionStringBuilder();
				connstr.DataSource = tempPath;
				this.ConSQLite.ConnectionString = connstr.ToString();
				if (this.ConSQLite.State.Equals(ConnectionState.Closed))
				{
					this.ConSQLite.Open();
				}
				SQLiteCommand cmd = new SQLiteCommand();
				cmd.Connection = this.ConSQLite;
				// Gives the largest of the running value and every table's max, or the previous
				// value if any table failed.
				localMaxTs = CreateTableAndInsertValueForSqlite(periodTables, localMaxTs, premaxts, cmd);
				// The second timestamp and its tables are used only for the open sync type.
				if (syncType == SyncConst.SYNCTYPE_OPEN && openTables != null)
				{
					localOtherMaxTs = CreateTableAndInsertValueForSqlite(openTables, localOtherMaxTs, preOtherMaxTs, cmd);
				}
				// Inserts the new max before the final 17 characters "<time>.db", so
				// "<old>-<time>.db" becomes "<old>-<new>-<time>.db", where new is the larger of
				// the two new timestamps.
				string linkPath = tempPath.Substring(0, tempPath.Length - 17) + (string.IsNullOrEmpty(localOtherMaxTs) ? localMaxTs :( (string.Compare(localMaxTs, localOtherMaxTs) > 0) ? localMaxTs : localOtherMaxTs)) + "-" + tempPath.Substring(tempPath.Length - 17, 17);
				if (this.ConSQLite.State.Equals(ConnectionState.Open))
				{
					// The connection is closed before the file is moved.
					this.ConSQLite.Close();
				}
				File.Move(tempPath, linkPath);
				dbFullName = linkPath;
				// If neither timestamp advanced, nothing new was found: the record is updated with
				// true, the renamed file is deleted and dbFullName is cleared.
				if (string.Compare(localMaxTs, premaxts) == 0 && string.Compare(localOtherMaxTs, preOtherMaxTs) == 0)
				{
					fileInfo.UpdateDBFileInfo(fileid, null, null, null, true);
					dbFullName = string.Empty;
					File.Delete(linkPath);
				}
				else
				{
					// The last 51 characters are the renamed file name (16+1+16+1+14+3).
					fileInfo.UpdateDBFileInfo(fileid, dbFullName.Substring(dbFullName.Length - 51, 51), localMaxTs, localOtherMaxTs, false);
				}
			}
			catch (Exception exp)
			{
				// The catch resets both timestamps to the inputs so the caller's position does not
				// move, and updates the record only if one was created.
				log.Error(exp.Message);
				if (!string.IsNullOrEmpty(fileid))
				{
					fileInfo.UpdateDBFileInfo(fileid, null, null, null, true);
				}
				localMaxTs = premaxts;
				localOtherMaxTs = preOtherMaxTs;
				dbFullName = string.Empty;
			}
			return new List<string>() { localMaxTs, localOtherMaxTs };
		}

		#region 生成SQLite数据库的帮助方法
		/// <summary>
		/// For each table, the query proxy for its name fills that table in ConSQLite and returns a
		/// list whose first item is the table's max timestamp. Values are compared as strings, so
		/// they need equal lengths to order correctly.
		/// </summary>
		public string CreateTableAndInsertValueForSqlite(List<SyncTableInfo> tables, string localMaxTs, string preMaxTs, SQLiteCommand cmd)
		{
			bool failed = false;
			foreach (SyncTableInfo syntable in tables)
			{
				try
				{
					string localTableMaxts = string.Empty;
					#region 获取表对象
					List<string> tableInfo = TableQueryFactory.CreateQueryProxy(syntable.Name).Invoke(preMaxTs, syntable, this.ConSQLite, DataType.UFTable);
					#endregion
					if (tableInfo.Count > 0)
					{
						localTableMaxts = tableInfo[0];
					}
					// An empty per-table value never raises the max.
					if (string.Compare(localMaxTs, localTableMaxts) < 0)
					{
						localMaxTs = localTableMaxts;
					}
				}
				catch (Exception ex)
				{
					log.Error(syntable.Name + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
					failed = true;
				}
			}
			// One failed table makes the whole set return preMaxTs, even though tables already
			// filled remain in the file.
			if (failed)
			{
				return preMaxTs;
			}
			// A blank result becomes sixteen zeros.
			if (localMaxTs.Trim().Length < 1)
			{
				localMaxTs = "0000000000000000";
			}
			return localMaxTs;
		}
		/// <summary>
		/// 获取sqlite表
		/// </summary>
		/// <param name="con"></param>
		public List<string> FindSQLiteTables(SQLiteConnection con)
		{
			// Names are lower-cased, and callers compare them against lower-cased keys.
			string selctsql = "select name from sqlite_master where type = 'table' order by name";
			List<string> tablesList = new List<string>();
			SQLiteCommand sqlitecmd = new SQLiteCommand();
			sqlitecmd.Connection = con;
			sqlitecmd.CommandText = selctsql;
			SQLiteDataReader dr = sqlitecmd.ExecuteReader();
			while (dr.Read())
			{
				tablesList.Add(dr.GetString(0).ToLower());
			}
			dr.Close();

			return tablesList;
		}

		/// <summary>
		/// 执行传进来的sql语句
		/// </summary>
		public void ExecuteNoQuerySqlForSQLite(string sql)
		{
			try
			{
				SQLiteCommand cmd = new SQLiteCommand();
				cmd.Connection = this.ConSQLite;
				cmd.CommandText = sql;

				// Failures are logged with the SQL and rethrown as PlatformException Sync_0005,
				// without the original exception attached.
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				log.Error(ex.Message + sql);
				log.Error(ex.StackTrace);
				throw new PlatformException("执行sqlite语句发生错误", "Sync_0005", new Exception("执行sqlite语句发生错误"));
			}
		}

		/// <summary>
		/// Null data returns null; otherwise the result is the zipped database file as bytes.
		/// </summary>
		public byte[] CreateSqLiteDB(int accNum, string deviceId, string dbName, Dictionary<string, UFTable> data, string fileDir)
		{
			if (data == null)
			{
				return null;
			}
			
			return this.GenerateSqliteDB(accNum, deviceId, dbName, data, fileDir);
		}

		/// <summary>
		/// 生成sqlite数据库
		/// </summary>
		/// <param name="accNum">账套编号</param>
		/// <param name="deviceId">设备id</param>
		/// <param name="dbName">数据库名称</param>
		/// <param name="dictData">表名及对应的数据</param>
		/// <param name="fileDir">数据库存储的文件夹</param>
		/// <returns></returns>
		private byte[] GenerateSqliteDB(int accNum, string deviceId, string dbName, Dictionary<string, UFTable> dictData, string fileDir)
		{
			SyncFileInfo fileInfo = new SyncFileInfo();
			List<string> tables = new List<string>();

			string path = fileDir;
			path = path.Replace("/", "\\");
			// The path is fileDir, a backslash if one is missing, dbName and ".db".
			path = (path.EndsWith("\\") ? path + dbName : path + "\\" + dbName) + ".db";

            // 添加文件夹创建检查
            try
            {
                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
            }
            catch (Exception exp)
            {
                throw new PlatformException(exp.Message, exp);
            }

            //查看同名的db是否存在
            bool bfind = File.Exists(path);

			//当前日期
			string currentTime = DateTime.Now.ToString("yyyyMMddHHmmss");
			//返回生成的文件ID
			string fileid = string.Empty;
			try
			{
				// A file of the same name is reused: tables are created only when missing and rows
				// are added to any that exist.
				if (!bfind)//文件不存在于文件夹中
				{
					//创建数据库
					SQLiteConnection.CreateFile(path);
					//记录日志
					fileid = fileInfo.InsertDBFileInfo("0000000000000000", string.Empty, this.FormatDateTime(currentTime), fileDir, path.Substring(path.Length - 34, 34), deviceId, "02", accNum, "0000000000000000", string.Empty);

				}
				//打开数据库
				SQLiteConnectionStringBuilder connstr = new SQLiteConnectionStringBuilder();
				connstr.DataSource = path;
				this.ConSQLite.ConnectionString = connstr.ToString();
				if (this.ConSQLite.State.Equals(ConnectionState.Closed))
				{
					this.ConSQLite.Open();
				}

				SQLiteCommand cmd = new SQLiteCommand();
				cmd.Connection = this.ConSQLite;
				// Existing table names, lower-cased, which are checked against each lowered key
				// below.
				tables = FindSQLiteTables(this.ConSQLite);

				/***********************开始基础数据表**********************************/
				string tableName = string.Empty;
				DataTable currTable = new DataTable();
				log.Warn("开始生成sqlite 数据库");
				foreach (KeyValuePair<string, UFTable> keyValue in dictData)
				{
					if (keyValue.Value != null)
					{
						tableName = keyValue.Key;
						currTable = keyValue.Value.DataTable;
						// A new table gets its schema from each column's name, .NET type name and
						// MaxLength through DataTools.CreateSql.
						if (!tables.Contains(tableName.ToLower()))
						{
							DataTable currColTable = new DataTable();
							string createSql = DataTools.CreateSql(this.CreateColTable(currTable), tableName);
							this.ExecuteNoQuerySqlForSQLite(createSql);
						}
						//根据表结构生成column
						string strTableFields = this.GetTableFields(currTable);
						//根据表结构和对应的返回结果的datatable生成插入sql
						string strSql = DataTools.GenerateInsertSql(currTable, tableName, strTableFields);
						// An empty insert string means there are no rows to write.
						if (strSql.Length > 0)
						{
							this.ExecuteNoQuerySqlForSQLite(strSql);

						}

					}
				}
				if (this.ConSQLite.State.Equals(ConnectionState.Open))
				{
					this.ConSQLite.Close();
				}
			}
			catch(Exception exp)
			{
				log.Error(exp.Message);
				// On failure the record is updated if one was created, the .db file is left in
				// place and the error is rethrown as Sync_0006.
				this.ConSQLite.Close();
				#region 生成sqlite数据库异常，删除文件夹中的数据库文件
				if (!string.IsNullOrEmpty(fileid))
				{
					fileInfo.UpdateDBFileInfo(fileid, null, null, null, true);

				}
				#endregion
				throw new PlatformException("生成sqlite数据库发生异常", "Sync_0006", new Exception("生成sqlite数据库发生异常"));
			}

			#region 压缩数据库
			ZipUtility dbziped = new ZipUtility();
			ArrayList FilePaths = new ArrayList();
			try
			{
				FilePaths.Add(path);
				// Every ".db" in the path is replaced, so "dir\a.db" zips to "dir\aziped.zip".
				string strZipPath = path.Replace(".db", "ziped.zip");
				dbziped.FileNamesToZIP = FilePaths;
				dbziped.FileNameZipped = strZipPath;
				dbziped.ZipFiles(string.Empty);
				byte[] dbbyte = DataTools.ReadFile(strZipPath);
				File.Delete(strZipPath);
				// The zip is deleted after it is read, while the .db file stays on disk.
				return dbbyte;
			}
			catch (Exception exp)
			{
				log.Warn(exp.Message);
				try
				{
					//打包失败重传一次，应对前一阶段发生socket 错误重试
					string strBackupPath = path.Replace(".db", "_back.db");
					// The retry zips a copy of the database, then deletes both the copy and its
					// zip. File.Copy throws if a backup file with that name already exists.
					File.Copy(path, strBackupPath);
					string strZipPath = strBackupPath.Replace(".db", "ziped.zip");
					FilePaths.Clear();
					FilePaths.Add(strBackupPath);
					dbziped.FileNamesToZIP = FilePaths;
					dbziped.FileNameZipped = strZipPath;
					dbziped.ZipFiles(string.Empty);
					byte[] dbbyte = DataTools.ReadFile(strZipPath);
					File.Delete(strZipPath);
					File.Delete(strBackupPath);
					return dbbyte;
				}
				catch (Exception recExp)
				{
					log.Warn(recExp.Message);
					throw new PlatformException("压缩db文件发生异常", "Sync_0007", new Exception("压缩db文件发生异常"));
				}
			}
			#endregion
		}

		#endregion
		/// <summary>
		/// Comma-joined column names in table order, for example "id,name".
		/// </summary>
		private string GetTableFields(DataTable table)
		{
			StringBuilder sb = new StringBuilder();
			foreach (DataColumn dc in table.Columns)
			{
				sb.Append(dc.ColumnName).Append(",");
			}
			string fieldStr = sb.ToString();
			if (fieldStr.EndsWith(","))
			{
				fieldStr = fieldStr.Substring(0, fieldStr.Length - 1);
			}
			return fieldStr;
		}

		/// <summary>
		/// One row per column holding its name, its .NET type full name such as System.String, and
		/// MaxLength, which is -1 when not set.
		/// </summary>
		private DataTable CreateColTable(DataTable table)
		{
			DataTable currColTable = new DataTable();
			DataColumn dcColName = new DataColumn("colname");
			dcColName.DataType = System.Type.GetType("System.String");
			currColTable.Columns.Add(dcColName);

			DataColumn dcColType = new DataColumn("coltype");
			dcColType.DataType = System.Type.GetType("System.String");
			currColTable.Columns.Add(dcColType);

			DataColumn dcLength = new DataColumn("collength");
			dcLength.DataType = System.Type.GetType("System.String");
			currColTable.Columns.Add(dcLength);
			foreach (DataColumn dc in table.Columns)
			{
				DataRow newRow = currColTable.NewRow();
				newRow["colname"] = dc.ColumnName;
				newRow["coltype"] = dc.DataType.ToString();
				newRow["collength"] = dc.MaxLength;
				currColTable.Rows.Add(newRow);
			}
			return currColTable;
		}

		/// <summary>
		/// 格式化时间20140103161130
		/// </summary>
		/// <returns></returns>
		public string FormatDateTime(string strTime)
		{
			// Input shorter than 14 characters makes Substring throw.
			return (strTime.Substring(0, 4) + "-" + strTime.Substring(4, 2) + "-" + strTime.Substring(6, 2)
				+ " " + strTime.Substring(8, 2) + ":" + strTime.Substring(10, 2) + ":" + strTime.Substring(12, 2));
		}

		/// <summary>
		/// 解析字符流为sqlite数据库并返回dictionary<表名，数据>
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public Dictionary<string, DataTable> GenerateTable(byte[] context)
		{
			// The zip uses a fixed name in the temp folder, so separate calls write to the same
			// file.
			string tempPath = System.IO.Path.GetTempPath();
			Dictionary<string, DataTable> dictTable = new Dictionary<string, DataTable>();
			string strSingleSQLitePath = string.Empty;
			string strZippedPath = string.Empty;
			tempPath = tempPath.EndsWith("\\") ? tempPath : tempPath + "\\";
			try
			{
				if (!DataTools.SaveFile(tempPath, "TplusTempZiped.zip", context))
				{
					// A false return from SaveFile is also reported as Sync_0010.
					throw new Exception();
				}
			}
			catch (Exception ex)
			{
				log.Warn(ex.Message);
				throw new PlatformException("生成zip文件发生异常", "Sync_0010", new Exception("生成zip文件发生异常"));
			}
			try
			{
				strZippedPath = tempPath + "TplusTempZiped.zip";
				UnZipUtility unzip = new UnZipUtility();
				unzip.ToDeCompressFile = strZippedPath;
				unzip.DeCompressPath = tempPath;
				unzip.UnZipFile(string.Empty);
				ArrayList list = new ArrayList();
				list = unzip.GetFileNameList(string.Empty);
				// Only the first entry listed in the zip is opened.
				strSingleSQLitePath = tempPath + list[0].ToString();
			}
			catch (Exception ex)
			{
				log.Warn(ex.Message);
				throw new PlatformException("解压zip文件发生异常", "Sync_0011", new Exception("解压zip文件发生异常"));
			}
			SQLiteConnection conn = null;
			try
			{
				conn = new SQLiteConnection();
				SQLiteConnectionStringBuilder connstr = new SQLiteConnectionStringBuilder();
				connstr.DataSource = strSingleSQLitePath.ToString();
				conn.ConnectionString = connstr.ToString();
				if (conn.State.Equals(ConnectionState.Closed))
				{
					conn.Open();
				}
				SQLiteCommand sqlitecmd = new SQLiteCommand();
				sqlitecmd.Connection = conn;
				List<string> tables = new List<string>();
				tables = this.FindSQLiteTables(conn);
				string tableName = string.Empty;
				string strSql = string.Empty;
				for (int tableindex = 0; tableindex < tables.Count; tableindex++)
				{

					tableName = tables[tableindex].ToString();
					// The table name is quoted with any double quotes doubled.
					strSql = ("select * from \"" + tableName.ToString().Replace("\"", "\"\"") + "\"");
					DataTable table = new DataTable(tableName.ToString());
					sqlitecmd.CommandText = strSql;
					SQLiteDataAdapter adp = new SQLiteDataAdapter(sqlitecmd);
					adp.Fill(table);
					conn.Close();
					dictTable.Add(tableName.ToString(), table);

				}
				//删除解压后的sqlite文件
				File.Delete(strSingleSQLitePath);
				// The extracted database and the zip are both removed once every table has been
				// loaded.
				File.Delete(strZippedPath);
				return dictTable;
			}
			catch (Exception ex)
			{
				log.Warn(ex.Message);
				if (conn != null)
				{
					conn.Dispose();
				}
				// Both temp files are removed on failure as well, and the error is rethrown as
				// Sync_0012.
				File.Delete(strSingleSQLitePath);
				File.Delete(strZippedPath);
				throw new PlatformException("解析unzip文件发生异常", "Sync_0012", new Exception("解析unzip文件发生异常"));
			}
		}
	}
}
