using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public class DBServerOperatorHelper
    {
        /// <summary>The agent's Data folder, where databases are restored and backups kept.</summary>
        public static string GetDataDirectory()
        {
            return Directory.CreateDirectory(DataFileHelper.GetAbsolutePath("Data")).FullName;
        }

        /// <summary>RESTORE ... WITH REPLACE, moving each file of the backup (RESTORE FILELISTONLY rows) into the folder.</summary>
        public string GetRestoreString(string databaseName, string backFile, string dataFolder, DataTable fileList, string connectionString)
        {
            StringBuilder sql = new StringBuilder("restore database [" + databaseName.Replace("]", "]]") + "] from disk=N'" + backFile.Replace("'", "''") + "' with replace");
            foreach (DataRow row in fileList.Rows)
            {
                string logicalName = row["LogicalName"].ToString();
                string target = dataFolder + "\\" + databaseName + (row["Type"].ToString() == "L" ? "_log.ldf" : "_" + logicalName + Path.GetExtension(row["PhysicalName"].ToString()));
                sql.Append(", move N'" + logicalName.Replace("'", "''") + "' to N'" + target.Replace("'", "''") + "'");
            }
            return sql.ToString();
        }

        /// <summary>The server's drives: name, root.</summary>
        public Dictionary<string, string> GetServerDirectory()
        {
            return DriveInfo.GetDrives().ToDictionary(d => d.Name, d => d.RootDirectory.FullName);
        }

        /// <summary>The folders in a folder: full path, name.</summary>
        public Dictionary<string, string> GetDirectoryInfoList(string dir)
        {
            return new DirectoryInfo(dir).GetDirectories().ToDictionary(d => d.FullName, d => d.Name);
        }

        /// <summary>The zip files in a folder: full path, name.</summary>
        public Dictionary<string, string> GetZipFileInfos(string dir)
        {
            return new DirectoryInfo(dir).GetFiles("*.zip").ToDictionary(f => f.FullName, f => f.Name);
        }
    }
}
