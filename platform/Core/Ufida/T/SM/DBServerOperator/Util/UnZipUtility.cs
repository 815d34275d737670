using System;
using System.IO;
using System.IO.Compression;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public class UnZipUtility
    {
        public string ToDeCompressFile { get; set; }

        public string DeCompressPath { get; set; }

        /// <summary>Extracts the entry named (all entries when the name is empty) into DeCompressPath; false when the zip can't be read.</summary>
        public bool UnZipFile(string fileName)
        {
            try
            {
                Directory.CreateDirectory(DeCompressPath);
                using (ZipArchive zip = ZipFile.OpenRead(ToDeCompressFile))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (string.IsNullOrEmpty(fileName) || entry.FullName == fileName)
                        {
                            entry.ExtractToFile(Path.Combine(DeCompressPath, entry.FullName), true);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
