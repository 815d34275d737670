/*
 * Builds and opens the agent's zip packages with SharpZipLib. ZipUtility writes each listed file
 * as a flat entry of a new archive. UnZipUtility extracts entries flat under one folder, or lists
 * their names.
 */
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Ufida.T.SM.DBServerOperator.Util
{
    /// <summary>把 FileNamesToZIP 的文件（只取文件名，"/" 与 "\" 都作分隔符）压缩成 FileNameZipped；密码为空时不加密</summary>
    public class ZipUtility
    {
        public ArrayList FileNamesToZIP { get; set; }
        public string FileNameZipped { get; set; }

        public bool ZipFiles(string password)
        {
            using (ZipOutputStream s = new ZipOutputStream(File.Create(FileNameZipped)))
            {
                if (!string.IsNullOrEmpty(password)) s.Password = password;
                foreach (string file in FileNamesToZIP)
                {
                    // The entry keeps only the file name. For example, "C:\bak\AdditionalXml.xml"
                    // becomes the entry "AdditionalXml.xml".
                    s.PutNextEntry(new ZipEntry(file.Substring(file.LastIndexOfAny(new[] { '/', '\\' }) + 1)));
                    using (FileStream fs = File.OpenRead(file)) fs.CopyTo(s);
                }
            }
            // Failures surface as exceptions; the method never returns false.
            return true;
        }
    }

    /// <summary>把 ToDeCompressFile 解压到 DeCompressPath（文件名给出时只解这一个）；不是 zip 或其中没有该文件时返回 false</summary>
    public class UnZipUtility
    {
        public string ToDeCompressFile { get; set; }
        public string DeCompressPath { get; set; }

        public bool UnZipFile(string fileName)
        {
            bool found = false;
            ZipFile zip;
            // An archive SharpZipLib cannot read returns false instead of throwing.
            try { zip = new ZipFile(ToDeCompressFile); }
            catch (ZipException) { return false; }
            using (zip)
            {
                foreach (ZipEntry entry in zip)
                {
                    // Directory entries are skipped, and the name filter is an exact,
                    // case-sensitive match.
                    if (!entry.IsFile || (!string.IsNullOrEmpty(fileName) && entry.Name != fileName)) continue;
                    // Example: "C:\data" plus entry "db.bak" gives "C:\data\db.bak"; with
                    // "C:\data\" the separator is not doubled.
                    string path = DeCompressPath.EndsWith("\\") || DeCompressPath.EndsWith("/") ? DeCompressPath + entry.Name : DeCompressPath + "\\" + entry.Name;
                    // File.Create overwrites any file already at the target path.
                    using (Stream input = zip.GetInputStream(entry)) using (FileStream output = File.Create(path)) input.CopyTo(output);
                    found = true;
                }
            }
            // With no file name, the result is true even for an empty archive. With a name, it is
            // true only if that entry was extracted.
            return found || string.IsNullOrEmpty(fileName);
        }

        public ArrayList GetFileNameList(string password)
        {
            ArrayList list = new ArrayList();
            // Unlike UnZipFile, an unreadable archive throws here.
            using (ZipFile zip = new ZipFile(ToDeCompressFile))
            {
                foreach (ZipEntry entry in zip) if (entry.IsFile) list.Add(entry.Name);
            }
            return list;
        }
    }
}
