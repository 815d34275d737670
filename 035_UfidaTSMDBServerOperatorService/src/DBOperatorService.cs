/*
 * A remotable service (it derives from MarshalByRefObject) that restores, backs up and transfers
 * SQL Server database files on the local server and reports on the machine's disks, directories,
 * services and performance counters. Restores all follow one path: a byte array or a local zip is
 * written and extracted into the directory returned by DBServerOperatorHelper.GetDataDirectory,
 * then DataBaseCreator reads the backup's file list with RESTORE FILELISTONLY and runs the restore
 * statement built by GetRestoreString. Every SQL call uses the static connstr, which most public
 * methods refresh first by calling VerifyIdNumber to put the registry-stored password into
 * connstrTemplate. Uploads can arrive whole or in chunks; chunks are collected in the static
 * dataStreams dictionary and written to disk once the final chunk arrives. The remaining
 * operations are mostly thin wrappers over DataFileHelper, DBServerOperatorHelper, RegistryHelper,
 * NetCommunicationHelper and PerfmonHelp.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Management;
using System.IO;

using Ufida.T.SM.DBServerOperator.Interface;
using Ufida.T.SM.DBServerOperator.Util;
using Ufida.T.SM.DBServerOperator.Logging;
using System.Diagnostics;



namespace Ufida.T.SM.DBServerOperator.Service
{
    /// <summary>
    /// State used across calls is kept in static fields (connstr, dataStreams and the performance
    /// counters), so every instance and every concurrent remote call shares it.
    /// </summary>
    public class DBOperatorService : MarshalByRefObject, IDBServerOperator
    {
        /// <summary>
        /// Targets the master database of the default instance on localhost; the $password$
        /// placeholder is filled in only by VerifyIdNumber.
        /// </summary>
        private static readonly string connstrTemplate = @"Data Source=localhost;Initial Catalog=master;User ID=sa;Password=$password$;pooling=true;Max Pool Size=256";
        /// <summary>
        /// Holds the template until VerifyIdNumber finds a non-blank registry password; after that
        /// it keeps the last password it was given, even if later reads come back blank.
        /// </summary>
        private static string connstr = connstrTemplate;
        private static ILog logService = LogManager.GetLogger("DBOperatorService Class ");

        /// <summary>
        /// Writes baseDB to disk as a zip, extracts the entry named after the database, and
        /// restores it as dataBaseName into dbSavePath. Returns false if the extract produced no
        /// file or the restore failed.
        /// </summary>
        public bool CreateAccDataBase(byte[] baseDB, string dataBaseName, string dbSavePath, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            string zipFile;
            string dataFile;
            
            // The comparison ignores case, so "BASEDB" or "basedb" still maps to the fixed names
            // baseDB.zip and baseDB. Any other name, such as "Acc01", gives Acc01.zip and Acc01.
            if (string.Equals("baseDB", dataBaseName, StringComparison.OrdinalIgnoreCase))
            {
                zipFile = @"baseDB.zip";
                dataFile = @"baseDB";
            }
            else
            {
                zipFile = dataBaseName + ".zip";
                dataFile = dataBaseName;
            }

            string dbLogicFileName = CreateFileFromStream(baseDB, zipFile, dataFile);
            // CreateFileFromStream returns an empty string when extraction fails, so its length
            // decides whether a restore is attempted.
            if (dbLogicFileName.Length > 0)
            {
                return DataBaseCreator(dbLogicFileName, connstr, dataBaseName, dbSavePath);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as CreateAccDataBase, but with the fixed names CALVERIXSystem.zip and
        /// CALVERIXSystem. The empty dbSavePath makes DataBaseCreator place the files in the server
        /// data directory.
        /// </summary>
        public bool CreateSysDataBase(byte[] systemDBe, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            String dbLogicFileName = CreateFileFromStream(systemDBe, "CALVERIXSystem.zip", "CALVERIXSystem");
            if (dbLogicFileName.Length > 0)
            {
                return DataBaseCreator(dbLogicFileName, connstr, "CALVERIXSystem", "");
            }
            else
            {
                return false;
            }
        }

        public Dictionary<string, string> DBServerEntironment(string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return new Dictionary<string, string>();
            }

            // Queries WMI for every logical disk and returns a map from drive name, such as "C:",
            // to its free space in whole megabytes.
            ManagementClass cimobject1 = new ManagementClass("Win32_LogicalDisk");
            ManagementObjectCollection moc1 = cimobject1.GetInstances();
            Dictionary<string, string> dryList = new Dictionary<string, string>();
            string strName = "";
            UInt64 intfreeSpace = 0;
            foreach (ManagementObject mo in moc1)
            {
                UInt64 kb = 1024;
                strName = mo["name"] as string;
                // Integer division truncates. For example, 5,368,709,120 free bytes / 1024 / 1024
                // gives "5120", and a drive with less than 1 MB free reports "0".
                intfreeSpace = System.Convert.ToUInt64(mo["freeSpace"]) / kb / kb;    //转换单位为M
                // Keeps the first entry if WMI returns the same drive name twice, because
                // Dictionary.Add would throw on a duplicate key.
                if (!dryList.ContainsKey(strName))
                {
                    dryList.Add(strName, intfreeSpace.ToString());
                }
            }
            return dryList;
        }

        public bool InitDBServer(string idNumber)
        {
            return true;
        }

        //发送过来的应是备份的.zip 文件
        public bool RestoreAccDataBase(byte[] accountDB, string dataBaseName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // The zip name starts with today's date in yyyy-MM-dd form followed by the database
            // name. The extracted file is named exactly dataBaseName, and DataBaseCreator is
            // called with whatever path CreateFileFromStream returned.
            string backFile = System.DateTime.Now.ToString("yyyy-MM-dd") + dataBaseName + ".zip";
            string dbLogicFileName = CreateFileFromStream(accountDB, backFile, dataBaseName);
            return DataBaseCreator(dbLogicFileName, connstr, dataBaseName, "");
        }

        /// <summary>
        /// Restores from a zip that already sits on the server. It extracts the zip into a
        /// per-file, per-database folder under the data directory, restores the backup file found
        /// inside, and removes the folder in the finally block whether or not the restore
        /// succeeded.
        /// </summary>
        public bool CreateAccDataBaseFromLocal(string fileName, string dataBaseName, string dbSavePath, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }

            //1、解压 
            string destTargetDirectory = string.Empty;
            try
            {
                //可用空间不足100M
                string dataDirectory = DBServerOperatorHelper.GetDataDirectory();
                // 1024 * 1024 * 100 = 104,857,600 bytes, which is the 100 MB minimum free space in
                // the data directory before extraction starts.
                bool hasSpace = new DataFileHelper().CheckHasEnoughSpace(dataDirectory, 1024 * 1024 * 100);
                if (!hasSpace)
                {
                    return false;
                }

                // For example, a data directory of D:\Data, fileName C:\bak\Acc001.zip and
                // dataBaseName UFT give D:\Data\Acc001\UFT\ (with a trailing backslash).
                destTargetDirectory = dataDirectory + @"\" + Path.GetFileNameWithoutExtension(fileName) + @"\" + dataBaseName + @"\";

                string backFileFullName = destTargetDirectory + new DataFileHelper().GetDbBackFileNameFromZip(fileName);

                try
                {
                    bool hasDelete = true;
                    int i = 1;
                    // Clears out an old extraction folder. If it cannot be deleted, the loop tries
                    // a new name by appending _1, then _2 and so on to the path string. Because
                    // the original ends in a backslash, the first retry is D:\Data\Acc001\UFT\_1
                    // and the next is ...\_1_2.
                    while (hasDelete)
                    {
                        try
                        {
                            if (System.IO.Directory.Exists(destTargetDirectory))
                            {
                                Directory.Delete(destTargetDirectory, true);
                            }
                            else
                            {
                                hasDelete = false;
                            }
                        }
                        catch (Exception)
                        {
                            destTargetDirectory = destTargetDirectory + "_" + i.ToString();
                            i++;

                            // Stops after 99 failed deletions. The loop then exits with the last
                            // candidate name even if that folder still exists.
                            if (i > 99)
                            {
                                hasDelete = false;
                            }
                        }
                    }

                    // TrimEnd removes the trailing backslash of the original path, so exactly one
                    // separator comes before the backup file name whichever branch of the loop was
                    // taken.
                    backFileFullName = destTargetDirectory.TrimEnd('\\') + @"\" + new DataFileHelper().GetDbBackFileNameFromZip(fileName);

                    bool hasDecompression = new DataFileHelper().DecompressionWithoutDel(fileName, destTargetDirectory);
                    if (!hasDecompression)
                    {
                        logService.Error("when Decompression has Exception:" + fileName + "\r\n To " + destTargetDirectory);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    logService.Error("when Decompression has Exception:" + ex.Message.ToString());
                    return false;
                }

                string dbLocalFile = backFileFullName;
                logService.Error("db File Path:" + backFileFullName);

                logService.Warn("CreateAccDataBaseFromLocal:" + fileName);
               
                return DataBaseCreator(dbLocalFile, connstr, dataBaseName, dbSavePath);
            }
            catch (Exception exp)
            {
                logService.Error("CreateAccDataBaseFromLocal:" + exp.Message.ToString());
                return false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(destTargetDirectory))
                {
                    RemoveFolder(destTargetDirectory);
                }
            }
        }

        public bool RestoreSysDataBase(byte[] systemDB, string idNumber)
        {
            return CreateSysDataBase(systemDB, idNumber);
        }

        /// <summary>
        /// Runs a full BACKUP DATABASE to filePath\backName and returns true only if the command
        /// completed. Any exception is logged and turned into false.
        /// </summary>
        public bool BackUpDataBase(string dataBaseName, string backName, string filePath, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            try
            {
                using (SqlConnection conn = new SqlConnection(connstr))
                {
                    conn.Open();

                    logService.Error("back dataBaseName:" + dataBaseName);
                    logService.Error("back dataBaseName filePath:" + filePath);
                    logService.Error("back dataBaseName backName:" + backName);

                    // If filePath is empty, this becomes "\" + backName, which starts with a
                    // backslash. GetBackUpString therefore redirects the backup into the server
                    // data directory.
                    string backFilePath = filePath + "\\" + backName;
                    string strSQL = GetBackUpString(dataBaseName, backFilePath);

                    logService.Error("back dataBaseName GetBackUpString:" + strSQL);

                    SqlCommand selectCommand = new SqlCommand();
                    selectCommand.CommandText = strSQL;
                    selectCommand.Connection = conn;
                    // 3600 * 3 = 10,800 seconds (three hours) for the backup command.
                    selectCommand.CommandTimeout = 3600 * 3;
                    selectCommand.ExecuteNonQuery();

                    conn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                logService.Error(ex.Message);
                logService.Error(ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Paths that are empty or start with a backslash (UNC shares such as \\srv\share\x.bak)
        /// are reduced to their file name inside the data directory, for example D:\Data\x.bak.
        /// </summary>
        private string GetBackUpString(string databaseName, string filePath)
        {
            if (filePath.Length < 1 || filePath.StartsWith("\\")) //用户使用共享目录，则默认存储到当前数据库服务器数据库存放目录
            {
                filePath = DBServerOperatorHelper.GetDataDirectory() + "\\" + Path.GetFileName(filePath);
            }
            // Doubles "]" inside the bracketed name and "'" inside the quoted path. For example,
            // database a]b and path D:\o'k.bak give backup database [a]]b] to disk=N'D:\o''k.bak'.
            // A null name becomes [].
            string strSQL = @"use master;backup database [" + (databaseName ?? string.Empty).Replace("]", "]]") + "] to disk=N'" + filePath.Replace("'", "''") + @"'";
            return strSQL;
        }

        /// <summary>
        /// Writes the bytes to dataDirectory\fileName and unzips into the data directory. It
        /// returns dataDirectory\dataFileName when UnZipUtility reports success and "" otherwise,
        /// and the zip is removed in both cases.
        /// </summary>
        private string CreateFileFromStream(byte[] baseDB, string fileName, string dataFileName)
        {
            string dataDirectory = DBServerOperatorHelper.GetDataDirectory();
            string filePath = dataDirectory + @"\" + fileName;
            logService.Warn("Begin Write File:" + fileName + " to " + filePath);

            try
            {
                System.IO.File.WriteAllBytes(filePath, baseDB);
            }
            catch (Exception ex)
            {
                // A failed write is only logged; control still reaches the unzip step, whose
                // result then decides the return value.
                logService.Error(ex.Message.ToString());
            }

            logService.Warn("End Write File");

            UnZipUtility unzip = new UnZipUtility();
            unzip.ToDeCompressFile = filePath;
            unzip.DeCompressPath = dataDirectory;
            bool success = unzip.UnZipFile(dataFileName);

            string dataFile = "";

            if (success)
            {
                dataFile = dataDirectory + @"\" + dataFileName;
            }

            RemoveFile(filePath);

            return dataFile;
        }

        /// <summary>
        /// Deletes the file if it exists and returns true, including when there was nothing to
        /// delete. Only IOException is turned into false; other exceptions reach the caller.
        /// </summary>
        private static bool RemoveFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                logService.Warn("RemoveFile :" + fileName);
                return true;
            }
            catch (IOException ex)
            {
                logService.Error("RemoveFile :" + fileName + "error:\r\n" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Resolves folder against the Data directory from DataFileHelper.GetAbsolutePath before
        /// deleting it recursively. Returns true when the folder is gone or never existed.
        /// </summary>
        private static bool RemoveFolder(string folder)
        {
            string dataDirectory = DataFileHelper.GetAbsolutePath("Data");

            // A path starting with "//" is appended directly to the Data directory. A path that is
            // not a drive-rooted path with ':' at index 1 (for example "tmp" or "\x") is prefixed
            // with the Data directory plus "//". A drive path such as "D:\x" is used unchanged.
            if (!folder.StartsWith("//"))
            {
                if (!(Path.IsPathRooted(folder) && folder.IndexOf(':') == 1))
                {
                    folder = dataDirectory + @"//" + folder;
                }
            }
            else
            {
                folder = dataDirectory + folder;
            }

            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                logService.Warn("RemoveFolder :" + dataDirectory);
                return true;
            }
            catch (IOException ex)
            {
                logService.Warn("RemoveFolder :" + dataDirectory + "error:\r\n" + ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Restores the backup file at dataLogic as databaseName, placing its data files in
        /// dbSavePath or the server data directory. The SQL connection is opened with the static
        /// connstr, so VerifyIdNumber must have run first. dbSavePath must not be null because its
        /// Length is read.
        /// </summary>
        private bool DataBaseCreator(string dataLogic, string connectionString, string databaseName, string dbSavePath)
        {
            logService.Warn("DataBaseCreator Begin");
            dataLogic = dataLogic.Replace(@"/", @"\");

            string backFilePath = dataLogic;
            // RESTORE FILELISTONLY returns one row per logical file in the backup. That table is
            // handed to GetRestoreString to build the file relocations.
            string strSQL = "restore Filelistonly from disk='" + backFilePath.Replace("'", "''") + "'";

            using (SqlConnection conn = new SqlConnection(connstr))
            {
                logService.Warn(conn.DataSource);
                try
                {
                    logService.Warn("Open Conn");
                    conn.Open();
                    logService.Warn(strSQL);

                    SqlCommand selectCommand = new SqlCommand();
                    selectCommand.CommandText = strSQL;
                    selectCommand.Connection = conn;
                    //增加超时时间
                    selectCommand.CommandTimeout = 30 * 60;

                    SqlDataAdapter adapter = new SqlDataAdapter();
                    adapter.SelectCommand = selectCommand;

                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    //可以用来检查SQL中的各种选项，如db的名称等
                    DataTable dt = new DataTable();
                    // If the query returns no result set, an empty DataTable is passed on instead
                    // of null.
                    if (ds.Tables.Count > 0)
                    {
                        dt = ds.Tables[0];
                    }
                    selectCommand.Dispose();

                    string currentFileName;
                    currentFileName = backFilePath;

                    string SQLDataFolder;
                    // An empty save path or a UNC path falls back to the server's own data
                    // directory, the same rule GetBackUpString applies to backups.
                    if (dbSavePath.Length < 1 || dbSavePath.StartsWith("\\")) //用户使用共享目录，则默认存储到当前数据库服务器数据库存放目录
                    {
                        SQLDataFolder = DBServerOperatorHelper.GetDataDirectory();
                    }
                    else
                    {
                        SQLDataFolder = dbSavePath;
                    }

                    logService.Warn("SQLDataFolder:" + SQLDataFolder);

                    DirectoryInfo di = new DirectoryInfo(SQLDataFolder);
                    // The target folder is created if missing, so that the restore can place its
                    // files there.
                    if (!di.Exists)
                    {
                        di.Create();
                    }

                    string strSQLclause = new DBServerOperatorHelper().GetRestoreString(databaseName, currentFileName, SQLDataFolder, dt, connstr);
                    logService.Warn("[SQL Clause:]" + strSQLclause);

                    SqlCommand restoreCommand = new SqlCommand(strSQLclause, conn);
                    // 300 * 60 = 18,000 seconds (five hours) for the restore itself.
                    restoreCommand.CommandTimeout = 300 * 60;
                    restoreCommand.ExecuteNonQuery();//还原数据库

                    restoreCommand.Dispose();
                    logService.Warn("DataBaseCreator End");

                    // The backup file is deleted only after a successful restore; on an
                    // SqlException it is left on disk.
                    RemoveFile(dataLogic);

                    return true;
                }
                catch (SqlException sql)
                {
                    logService.Warn("SQL Clause:" + sql.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the registry password and, if it is not blank, rebuilds connstr from the template.
        /// This code path always returns true.
        /// </summary>
        private bool VerifyIdNumber(string idNumber)
        {
            string pwd = RegistryHelper.ReadSaPassword();
            if (!string.IsNullOrWhiteSpace(pwd))
            {
                connstr = connstrTemplate.Replace("$password$", pwd);
            }

            return true;
        }

        public bool SetDBAdministratorPassword(string idNumber, string password)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // connstr is rebuilt from the registry only inside VerifyIdNumber, which runs here
            // before RegSaPassword, so this call does not itself change connstr.
            return RegistryHelper.RegSaPassword(password);
            
        }

        private string GetDBAdministratorPassword()
        {
            // The stored value is passed through EncryptUtils.Decrypto only when it is non-empty;
            // an empty value is returned as is.
            string pwd = RegistryHelper.ReadSaPassword();
            if (pwd.Length > 0)
            {
                EncryptUtils ep = new EncryptUtils();
                return ep.Decrypto(pwd);
            }
            return pwd;
        }

        public bool CheckNetWork(string idNumber, string server)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            return NetCommunicationHelper.VerifyNetWork(server);
        }

        public string GetDataDirectory(string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return "";
            }

            string dataDirectory = DBServerOperatorHelper.GetDataDirectory();
            return dataDirectory;
        }

        /// <summary>
        /// 检查路径的存在性及写权限情况
        /// </summary>
        public string CheckPath(string path)
        {
            // Returns null when path exists and both a temporary directory and a temporary file
            // can be created and deleted there; otherwise it returns a message for the user.
            if (Directory.Exists(path))
            {
                try
                {
                    //创建并删除临时目录，确认是否具有写权限
                    string testPath = path + "\\temp" + DateTime.Now.Ticks;
                    // The same Ticks-based name is used first for a directory and, after that is
                    // deleted, for a file, so the check covers both kinds of write.
                    Directory.CreateDirectory(testPath);
                    Directory.Delete(testPath);

                    //创建并删除临时文件，确认是否具有写权限
                    StreamWriter sw = new StreamWriter(testPath, false, System.Text.Encoding.UTF8);
                    sw.Write("Test");
                    sw.Flush();
                    sw.Close();
                    System.IO.File.Delete(testPath);
                }
                catch (UnauthorizedAccessException)
                {
                    // Permission failures get a fixed message; any other exception returns its own
                    // message text.
                    return "当前路径没有写权限，请重新选择";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
            else
            {
                return "系统找不到对应路径，不能备份！";
            }
            return null;
        }

        //开始压缩备份
        public bool CreateDataBakFile(string filePath, string backFileName, 
            string additionInfoString, string databaseName,ref string errString, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // errString is passed by reference, so DataFileHelper can report failure details back
            // to the remote caller.
            bool hasSuccess = new DataFileHelper().CreateDataBakFile(filePath, backFileName, additionInfoString, databaseName, ref errString);
            return hasSuccess;
        }

        public Stream ReadData(string filePath, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return null;
            }

            try
            {
                logService.Error("ReadData filePath:" + filePath);

                // The separator is appended so that the prefix test below matches only whole
                // directory names. For example, D:\Data2\x.bak does not match D:\Data\.
                string dataDirectory = DBServerOperatorHelper.GetDataDirectory() + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments before the prefix test, so D:\Data\..\x.bak
                // becomes D:\x.bak and is refused. The returned FileStream belongs to the caller,
                // who must close it.
                if (filePath.Length > 0 && Path.GetFullPath(filePath.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase) && File.Exists(filePath))
                {
                    Stream dataStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
                    logService.Warn("Read data from file:" + filePath);
                    return dataStream;
                }
                else
                {
                    logService.Error("When Read data the filePathi is not avaiable!");
                    return null;
                }
            }
            catch (IOException ex)
            {
                logService.Error("When Read data the filePathi is not avaiable :" + ex.Message.ToString());
                return null;
            }
        }

        public bool DelBackFile(string fileName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // The file name is deleted as given, with no resolution against the data directory.
            return RemoveFile(fileName);
        }

        public bool DelFolder(string folder, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // Unlike DelBackFile, the folder goes through RemoveFolder's path resolution against
            // the Data directory.
            return RemoveFolder(folder);
        }

        public string GetBackUpFileAdditionalInfo(string fileFullPath, string destCompressDirectory,string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return null;
            }

            // Extracts only AdditionalXml.xml from the backup zip and returns its UTF-8 text.
            // Returns null if extraction fails, the file is missing, or reading throws an
            // IOException.
            bool hasDecompress = new DataFileHelper().DeCompressFile(fileFullPath, destCompressDirectory, @"AdditionalXml.xml");
            if (hasDecompress)
            {
                // The name is appended with no separator, so destCompressDirectory must end with
                // one, as in D:\tmp\ giving D:\tmp\AdditionalXml.xml.
                string decompressFileFullName = destCompressDirectory + @"AdditionalXml.xml";

                if (File.Exists(decompressFileFullName))
                {
                    try
                    {
                        string config = File.ReadAllText(decompressFileFullName, System.Text.Encoding.GetEncoding("utf-8"));
                        logService.Warn("Read data from file:" + decompressFileFullName);

                        try
                        {
                            // The whole extraction directory is removed once the text is in
                            // memory. A failure here is only logged, and the text is still
                            // returned.
                            if (Directory.Exists(destCompressDirectory))
                            {
                                Directory.Delete(destCompressDirectory, true);
                            }
                        }
                        catch (IOException exp)
                        {
                            logService.Error("error:" + exp.Message.ToString());
                        }
                        
                        return config;
                    }
                    catch (IOException exp)
                    {
                        logService.Error("Read AdditionInfo has error:" + exp.Message.ToString());
                        return null;
                    }
                }
                else
                {
                    logService.Warn("file:" + decompressFileFullName + " Not Exist!");
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public string SaveData(Stream dataStream, string backFileName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return String.Empty;
            }

            // Path.GetFileName strips any directories from backFileName, so the file always lands
            // directly in the data directory, replacing an existing file of that name.
            string saveDataName = DBServerOperatorHelper.GetDataDirectory() + "\\" + Path.GetFileName(backFileName);
            string saveFilePath = string.Empty;
            logService.Error("数据库服务器存储位置：" +saveDataName);
            try
            {

                if (File.Exists(saveDataName))
                {
                    File.Delete(saveDataName);
                }

                // Sizes the buffer from dataStream.Length and fills it with a single Read call, so
                // the stream must support Length.
                byte[] readData = new byte[dataStream.Length];
                dataStream.Read(readData, 0, readData.Length);
                using (FileStream fs = new FileStream(saveDataName, FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Write(readData, 0, readData.Length);
                    fs.Close();
                    fs.Dispose();
                }

                saveFilePath = saveDataName;

            }
            catch (IOException ex)
            {
                saveFilePath = "";
                logService.Error("SaveData has Exception such as :" + ex.Message.ToString());
                return String.Empty;
            }
            finally
            {
                logService.Error("数据库服务器存储结束：" + saveDataName);
                // The incoming stream is flushed and closed in every case, including the early
                // returns.
                dataStream.Flush();
                dataStream.Close();
            }

            return saveFilePath;
        }

        //临时存储dataStream
        private static byte[] dataStream = new byte[1];
        /// <summary>
        /// Maps each backFileName to the buffer that collects its chunks until the final chunk
        /// arrives. The dictionary is static and shared, so all access is under a lock on it.
        /// </summary>
        private static Dictionary<string, byte[]> dataStreams = new Dictionary<string, byte[]>();

        /// <summary>
        /// 1M传输时临时用
        /// </summary>
        /// <param name="btStream"></param>
        /// <param name="totalLength"></param>
        /// <param name="start"></param>
        /// <param name="over"></param>
        /// <param name="backFileName"></param>
        /// <param name="idNumber"></param>
        /// <returns></returns>
        public string SaveData(byte[] btStream, Int64 totalLength, Int64 start, bool over, string backFileName, string idNumber)
        {
            byte[] buffer;
            // The lock keeps concurrent chunks of the same or different files from racing on the
            // dictionary or on one buffer.
            lock (dataStreams)
            {
                //判断dataStream大小，是否大于totalLength，如果小于，需要增大dataStream容量
                if (!dataStreams.TryGetValue(backFileName, out buffer) || buffer.Length < totalLength)
                {
                    buffer = new byte[totalLength];
                    dataStreams[backFileName] = buffer;
                }
                // Each chunk is copied at its own offset. For example, 2,500,000 bytes sent in 1
                // MB chunks arrive at start 0, 1,048,576 and 2,097,152, and the last chunk holds
                // 402,848 bytes with over set to true.
                btStream.CopyTo(buffer, start);
                if (over)
                {
                    // The final chunk removes the entry, so a later upload with the same name
                    // starts from a fresh buffer.
                    dataStreams.Remove(backFileName);
                }
            }

            string result;
            if (over)
            {
                //全部获取完成后，在进行保存即可
                try
                {
                    // Only the final call writes the file and returns its path; earlier calls
                    // return "". The whole assembled buffer is written, including any part not
                    // filled by a chunk.
                    result = SaveData(buffer, backFileName, idNumber);
                }
                finally
                {
                    dataStream = new byte[1];//还原
                }

            }
            else
            {
                //暂时不用做操作
                return "";
            }

            return result;

        }

        /// <summary>
        /// 临时用
        /// </summary>
        /// <param name="dataStream"></param>
        /// <param name="backFileName"></param>
        /// <param name="idNumber"></param>
        /// <returns></returns>
        public string SaveData(byte[] dataStream, string backFileName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return String.Empty;
            }

            string saveFilePath = String.Empty;
            // Same naming and overwrite rule as the Stream overload: the file name only, placed in
            // the data directory. Only IOException is turned into an empty result.
            string saveDataName = DBServerOperatorHelper.GetDataDirectory() + "\\" + Path.GetFileName(backFileName);
            try
            {
                if (File.Exists(saveDataName))
                {
                    File.Delete(saveDataName);
                }

                using (FileStream fs = new FileStream(saveDataName, FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Write(dataStream, 0, dataStream.Length);
                    fs.Close();
                    fs.Dispose();
                }

                saveFilePath = saveDataName;

            }
            catch (IOException ex)
            {
                saveFilePath = "";
                logService.Error("SaveData has Exception such as :" + ex.Message.ToString());
                return String.Empty;
            }
            return saveFilePath;
        }

        public Dictionary<string, string> GetServerDirectory(string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return new Dictionary<string, string>();
            }

            return new DBServerOperatorHelper().GetServerDirectory();
        }

        public Dictionary<string, string> GetDirectoryInfoList(string dir, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return null;
            }

            return new DBServerOperatorHelper().GetDirectoryInfoList(dir);
        }

        public Dictionary<string, string> GetZipFileInfos(string dir, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return null;
            }

            return new DBServerOperatorHelper().GetZipFileInfos(dir);
        }

        public bool CheckFileExist(string fileName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            return new DataFileHelper().FileExists(fileName);
        }

        /// <summary>
        /// 启动指定服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="idNumber">机器码</param>
        public bool StartService(string serviceName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            // Refuses names containing cmd.exe metacharacters or line breaks, because the name is
            // joined into a "net start" command line.
            if (!IsSafeServiceName(serviceName))
            {
                logService.Error("Invalid service name");
                return false;
            }

            try
            {
                string strCmd = "net start " + serviceName;
                NetCommunicationHelper.RunCmd(strCmd);
            }
            catch (Exception exp)
            {
                logService.Error(exp.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 停止指定服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="idNumber">机器码</param>
        public bool StopService(string serviceName, string idNumber)
        {
            if (!VerifyIdNumber(idNumber))
            {
                return false;
            }

            if (!IsSafeServiceName(serviceName))
            {
                logService.Error("Invalid service name");
                return false;
            }

            try
            {
                string strCmd = "net stop " + serviceName;
                NetCommunicationHelper.RunCmd(strCmd);
            }
            catch (Exception exp)
            {
                logService.Error(exp.Message);
                return false;
            }

            return true;
        }

        private static bool IsSafeServiceName(string serviceName)
        {
            // Returns false if the name contains &, |, <, >, ^, a double quote, % or a line break.
            // A null name returns true.
            return serviceName == null || serviceName.IndexOfAny(new char[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) < 0;
        }

        public bool SendInfo(string machineName, string enverioment)
        {
            // The parameters go straight to DataFileHelper.CreateFile, with no VerifyIdNumber
            // call.
            return new DataFileHelper().CreateFile(machineName, enverioment);
        }

        public bool HasWriteRight(string directory)
        {
            if (!Directory.Exists(directory))
            {
                logService.Error("不存在如下目录：" + directory);
                return false;
            }

            try
            {
                // Test.txt in the target directory is overwritten and then deleted, so an existing
                // file of that name would be lost.
                File.WriteAllText(directory + "\\Test.txt", "测试文件写入");
                File.Delete(directory + "\\Test.txt");

                return true;
            }
            catch (Exception exp)
            {
                logService.Error("向目录中写入数据存在如下问题：" + exp.StackTrace.ToString());
                return false;
            }
        }

        /// <summary>
        /// actullsize getMemory info
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, float> GetMemoryInfo()
        {
            // Returns up to five readings under the keys processor, avlbmemory, physicaldisk,
            // totalsrvmemory and targetsrvmemory. A counter whose read throws is logged and its
            // key left out.
            Dictionary<string, float> dryList = new Dictionary<string, float>();
            //CPU利用率
            if (pc_Processor_ProcessorTime == null)
            {
                // Each counter is created once on first call and kept in its static field, so
                // later calls reuse it. This matters for rate counters such as % Processor Time,
                // whose first NextValue on a new PerformanceCounter is 0.
                pc_Processor_ProcessorTime = PerfmonHelp.GetGeneralPerfmonVaue("Processor", "% Processor Time", "_Total");
            }
            //富余物理内存（字节）
            if (pc_Memory_AvailableBytes == null)
            {
                pc_Memory_AvailableBytes = PerfmonHelp.GetGeneralPerfmonVaue("Memory", "Available Bytes");
            }
            //磁盘队列长度
            if (pc_PhysicalDisk_CurrentDiskQueueLength == null)
            {
                pc_PhysicalDisk_CurrentDiskQueueLength = PerfmonHelp.GetGeneralPerfmonVaue("PhysicalDisk", "Current Disk Queue Length", "_Total");
            }
            //SQL可用内存(只能获取当前实例，默认实例取Default，命名实例取GetComputerName()\ "Instance  Name:"实例名称)
            if (pc_SQLSERVER_MemoryManager_TotalServerMemory == null)
            {
                // The SQL Server counters are created through PerfmonHelp.GetDatabasePerfmonVaue
                // with "localhost".
                pc_SQLSERVER_MemoryManager_TotalServerMemory = PerfmonHelp.GetDatabasePerfmonVaue("Memory Manager", "Total Server Memory (KB)", "localhost");
            }
            //SQL总共内存
            if (pc_SQLSERVER_MemoryManager_TargetServerMemory == null)
            {
                pc_SQLSERVER_MemoryManager_TargetServerMemory = PerfmonHelp.GetDatabasePerfmonVaue("Memory Manager", "Target Server Memory (KB)", "localhost");
            }
            //CPU利用率
            try
            {
                dryList.Add("processor", pc_Processor_ProcessorTime.NextValue());
            }
            catch (Exception ex)
            {
                logService.Error("Get processor Info Error:" + ex.Message);
            }
            //富余物理内存（字节）
          
            try
            {
                dryList.Add("avlbmemory", pc_Memory_AvailableBytes.NextValue());
            }
            catch (Exception ex)
            {
                logService.Error("Get avlbmemory Info Error:" + ex.Message);
            }

            //磁盘队列长度

            try
            {
                dryList.Add("physicaldisk", pc_PhysicalDisk_CurrentDiskQueueLength.NextValue());
            }
            catch (Exception ex)
            {
                logService.Error("Get physicaldisk Info Error:" + ex.Message);
            }

            //SQL可用内存(只能获取当前实例，默认实例取Default，命名实例取GetComputerName()\ "Instance  Name:"实例名称)
            try
            {
                dryList.Add("totalsrvmemory", pc_SQLSERVER_MemoryManager_TotalServerMemory.NextValue());
            }
            catch (Exception ex)
            {
                logService.Error("Get physicaldisk Info Error:" + ex.Message);
            }
            //SQL总共内存
            try
            {
                dryList.Add("targetsrvmemory", pc_SQLSERVER_MemoryManager_TargetServerMemory.NextValue());
            }
            catch (Exception ex)
            {
                logService.Error("Get targetsrvmemory Info Error:" + ex.Message);
            }

            return dryList;
        }

        /// <summary>
        /// Created lazily by GetMemoryInfo and shared by all instances for the life of the process.
        /// </summary>
        private static PerformanceCounter pc_Processor_ProcessorTime = null;
        private static PerformanceCounter pc_Memory_AvailableBytes = null;
        private static PerformanceCounter pc_PhysicalDisk_CurrentDiskQueueLength = null;
        private static PerformanceCounter pc_SQLSERVER_MemoryManager_TotalServerMemory = null;
        private static PerformanceCounter pc_SQLSERVER_MemoryManager_TargetServerMemory = null;

    }
}
