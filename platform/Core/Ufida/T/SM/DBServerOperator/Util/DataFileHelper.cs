using System;
using System.Collections;
using System.IO;
using System.Linq;
using Ufida.T.Platform;

namespace Ufida.T.SM.DBServerOperator.Util
{
    /// <summary>
    /// Files of the DB server agent. A backup package is a zip holding the database's backup (entry named
    /// after the database) and AdditionalXml.xml; the agent's folder is the setting DBServerFolder
    /// (default: the program's folder).
    /// </summary>
    public class DataFileHelper
    {
        public static string GetAbsolutePath(string name)
        {
            return Path.Combine(Settings.Get("DBServerFolder", AppDomain.CurrentDomain.BaseDirectory), name);
        }

        public bool CheckHasEnoughSpace(string directory, long bytes)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(directory))).AvailableFreeSpace >= bytes;
        }

        public string GetDbBackFileNameFromZip(string zipFile)
        {
            return new UnZipUtility { ToDeCompressFile = zipFile }.GetFileNameList(null).Cast<string>().First(n => n != "AdditionalXml.xml");
        }

        public bool DecompressionWithoutDel(string zipFile, string directory)
        {
            Directory.CreateDirectory(directory);
            return new UnZipUtility { ToDeCompressFile = zipFile, DeCompressPath = directory }.UnZipFile(string.Empty);
        }

        public bool DeCompressFile(string zipFile, string directory, string fileName)
        {
            Directory.CreateDirectory(directory);
            return new UnZipUtility { ToDeCompressFile = zipFile, DeCompressPath = directory }.UnZipFile(fileName);
        }

        /// <summary>Packs filePath\databaseName and the additional information into the zip filePath\backFileName.</summary>
        public bool CreateDataBakFile(string filePath, string backFileName, string additionInfoString, string databaseName, ref string errString)
        {
            try
            {
                string additional = filePath + "\\AdditionalXml.xml";
                File.WriteAllText(additional, additionInfoString);
                new ZipUtility { FileNamesToZIP = new ArrayList { filePath + "\\" + databaseName, additional }, FileNameZipped = filePath + "\\" + backFileName }.ZipFiles(null);
                return true;
            }
            catch (Exception e)
            {
                errString = e.Message;
                return false;
            }
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>Keeps what a machine sends about its environment in the file &lt;machine&gt;.txt.</summary>
        public bool CreateFile(string machineName, string enverioment)
        {
            File.WriteAllText(GetAbsolutePath(machineName + ".txt"), enverioment);
            return true;
        }
    }
}
