using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Sync.DTO;

namespace Ufida.T.EAP.Sync.BE
{
    public class JsonDataHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(JsonDataHelper));

        /// <summary>
        /// Returns the newest base stamp, then the newest business stamp, then the data file paths.
        /// A failure in one group is logged, and that group keeps the stamp that was passed in.
        /// </summary>
        public List<string> GenerateData(string latestBaseTS, string latestOtherTS,
            List<SyncTableInfo> periodTables, List<SyncTableInfo> busiTables, int accNum, string deviceId, string BaseFileDir)
        {
            // BaseFileDir must contain a separator, or LastIndexOf returns -1 and Substring
            // throws.
            string basePath = BaseFileDir.Replace("/", "\\");
            int lo = basePath.LastIndexOf("\\");
            string dir = basePath.Substring(0, lo);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string maxBaseTS = latestBaseTS;
            string maxOtherTS = latestOtherTS;
            List<string> fileList = new List<string>();
            //生成基础数据
            try
            {
                maxBaseTS = CreateData(periodTables, maxBaseTS, ref fileList);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            try
            {
                maxOtherTS = CreateData(busiTables, maxOtherTS, ref fileList);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            List<string> serialList = new List<string>();
            serialList.Add(maxBaseTS);
            serialList.Add(maxOtherTS);
            foreach (var tmpFile in fileList)
            {
                serialList.Add(tmpFile);
            }
            return serialList;
        }

        private string CreateData(List<SyncTableInfo> tables, string premaxTs, ref List<string> fileList)
        {
            string res = premaxTs;
            string tmpStr = string.Empty;
            bool failed = false;
            foreach (var tbInfo in tables)
            {
                try
                {
                    // The first item of the result is the table's newest stamp, and the rest are
                    // file paths. Every table is queried with the starting stamp, not a running
                    // maximum.
                    List<string> result = TableQueryFactory.CreateQueryProxy(tbInfo.Name).Invoke(
                    premaxTs, tbInfo, null, DataType.JSON);
                    if (result.Count > 0)
                    {
                        tmpStr = result[0];
                        for (int i = 1; i < result.Count; i++)
                        {
                            fileList.Add(result[i]);
                        }
                    }
                    ///标杆值，也是即将保存的值
                    if (string.Compare(res, tmpStr) < 0)
                    {
                        res = tmpStr;
                    }
                }
                catch (Exception e1)
                {
                    log.Error(tbInfo.Name + "\r\n" + e1.Message + "\r\n" + e1.StackTrace);
                    failed = true;
                }
            }

            if (failed)
            {
                return premaxTs;
            }

            // An empty result becomes sixteen zeros, which sorts before any real stamp of that
            // width.
            if (res.Trim().Length < 1)
            {
                res = "0000000000000000";
            }
            return res;
        }

    }
}
