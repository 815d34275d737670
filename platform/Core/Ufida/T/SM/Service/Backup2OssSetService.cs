/*
 * Keeps the OSS backup settings and each account's last backup result in the system data source,
 * running every statement through SystemSession.Run. Save writes the settings row and the account
 * timer list together, and GetBackup2OssSetInfo reads both back. The backup service reports each
 * account's outcome through SetBackup2OssRecord, and GetBackup2OssRecord lists those results.
 * VerifyUrl only checks whether the address answers over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 备份到 OSS（plainest form）: the settings (SM_Backup2OssSet, one row; SM_Backup2OssAccSet, an account's backup
    /// time each) and the last result the backup service reported for each account (SM_Backup2OssRecord), in the
    /// system data source. The backups themselves are the backup service's.
    /// </summary>
    public class Backup2OssSetService : IBackup2OssSet
    {
        /// <summary>
        /// Replaces all settings. Both tables are emptied first, so SM_Backup2OssSet never holds a
        /// second row. An account left out of AccDetailSetList loses its backup time.
        /// </summary>
        public void Save(Backup2OssSetInfo info)
        {
            SystemSession.Run(s =>
            {
                s.executeNonQuery("delete from SM_Backup2OssSet");
                s.executeNonQuery("delete from SM_Backup2OssAccSet");
                s.executeNonQuery("insert into SM_Backup2OssSet(Url,AccessKeyID,AccessKeySecret,BucketID) values(@url,@id,@secret,@bucket)",
                    new SqlParameter("@url", info.Url), new SqlParameter("@id", info.AccessKeyID), new SqlParameter("@secret", info.AccessKeyScret), new SqlParameter("@bucket", info.BucketID));
                foreach (Backup2OssAccDetaiSet d in info.AccDetailSetList)
                    s.executeNonQuery("insert into SM_Backup2OssAccSet(CAcc_DispName,DsName,Timer) values(@name,@ds,@timer)",
                        new SqlParameter("@name", d.CAcc_DispName), new SqlParameter("@ds", d.DsName), new SqlParameter("@timer", d.Timer));
                // The 0 only gives SystemSession.Run a result, because Save itself returns
                // nothing.
                return 0;
            });
        }

        /// <summary>The settings kept (none: no OSS and no account).</summary>
        public Backup2OssSetInfo GetBackup2OssSetInfo()
        {
            return SystemSession.Run(s =>
            {
                DataTable set = s.findDataTable("select Url,AccessKeyID,AccessKeySecret,BucketID from SM_Backup2OssSet");
                Backup2OssSetInfo info = new Backup2OssSetInfo { AccDetailSetList = s.findDataTable("select CAcc_DispName,DsName,Timer from SM_Backup2OssAccSet").Rows.Cast<DataRow>()
                    .Select(dr => new Backup2OssAccDetaiSet { CAcc_DispName = Convert.ToString(dr["CAcc_DispName"]), DsName = Convert.ToString(dr["DsName"]), Timer = Convert.ToString(dr["Timer"]) }).ToList() };
                // With no settings row, Url and the keys keep the values of a new
                // Backup2OssSetInfo, while the account list is still filled.
                if (set.Rows.Count > 0)
                {
                    info.Url = Convert.ToString(set.Rows[0]["Url"]);
                    info.AccessKeyID = Convert.ToString(set.Rows[0]["AccessKeyID"]);
                    info.AccessKeyScret = Convert.ToString(set.Rows[0]["AccessKeySecret"]);
                    info.BucketID = Convert.ToString(set.Rows[0]["BucketID"]);
                }
                return info;
            });
        }

        /// <summary>
        /// Lists the rows the backup service reported, as SetBackup2OssRecord keeps them, with
        /// every value read back as a string.
        /// </summary>
        public List<Backup2OssRecord> GetBackup2OssRecord()
        {
            return SystemSession.Run(s => s.findDataTable("select DsName,BackupTime,BackupPath,BackupMsg from SM_Backup2OssRecord").Rows.Cast<DataRow>()
                .Select(dr => new Backup2OssRecord { DsName = Convert.ToString(dr["DsName"]), BackupTime = Convert.ToString(dr["BackupTime"]), BackupPath = Convert.ToString(dr["BackupPath"]), BackupMsg = Convert.ToString(dr["BackupMsg"]) }).ToList());
        }

        /// <summary>The backup service's result for an account: it replaces the account's last one.</summary>
        public void SetBackup2OssRecord(Backup2OssRecord record)
        {
            SystemSession.Run(s =>
            {
                // Deleting first keeps at most one record per DsName. For example, a second report
                // for an account leaves only the second one.
                s.executeNonQuery("delete from SM_Backup2OssRecord where DsName=@ds", new SqlParameter("@ds", record.DsName));
                return s.executeNonQuery("insert into SM_Backup2OssRecord(DsName,BackupTime,BackupPath,BackupMsg) values(@ds,@time,@path,@msg)",
                    new SqlParameter("@ds", record.DsName), new SqlParameter("@time", record.BackupTime), new SqlParameter("@path", record.BackupPath), new SqlParameter("@msg", record.BackupMsg));
            });
        }

        /// <summary>Whether the OSS address answers (any HTTP answer within 5 s); the keys are the backup service's to use.</summary>
        public bool VerifyUrl(string url, string accessKeyID, string accessKeyScret, string bucketID)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                // Any successful response means the address answers, and the response is disposed
                // at once.
                using (request.GetResponse()) return true;
            }
            catch (WebException e)
            {
                // A WebException that carries a response means the server replied with an error
                // status, such as 404, which still counts as answering. A timeout or a failed name
                // lookup carries no response and gives false.
                return e.Response != null;
            }
            catch (UriFormatException)
            {
                // A malformed address cannot be reached, so it does not count as answering.
                return false;
            }
        }
    }
}
