using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Service
{
    /// <summary>
    /// 账套备份（plainest form）: the backup plans of the accounts and of the POS (EAP_BackupPlan, with the accounts of each in
    /// EAP_BackupPlanAccount; a POS plan names its stores) in the system data source; the backup configuration is the database server of the
    /// site's config/DataBaseConfig.xml (the DB config tool's file); a backup zips the data source's file (by default into the data
    /// folder) and is kept in the history (EAP_BackupHistory). Running
    /// the plans, restoring and the print footer are the backup service's: they answer nothing here.
    /// </summary>
    public class BackService : IBack, Ufida.T.SM.CommonInterface.IPOSBack
    {
        private const string Plans = "select p.plan_ID,p.ShowIndex,p.plan_Name,p.scheduleType,p.planPeriod,p.occursDays,p.startday,p.starttime,p.state,p.isAdmin,p.saveDays,p.StoreNames from EAP_BackupPlan p";

        /// <summary>The accounts' backup plans.</summary>
        public UFTable GetBackupPlan()
        {
            return SystemSession.Run(s => s.findTable(Plans + " where p.StoreNames is null order by p.ShowIndex"));
        }

        /// <summary>The POS backup plans.</summary>
        public UFTable GetBackupPlans()
        {
            return SystemSession.Run(s => s.findTable(Plans + " where p.StoreNames is not null order by p.ShowIndex"));
        }

        /// <summary>The plans that back up the account.</summary>
        public UFTable GetBackupPlans(int accNum)
        {
            return SystemSession.Run(s => s.findTable(Plans + " where p.plan_ID in (select plan_ID from EAP_BackupPlanAccount where cAcc_Num=@num) order by p.ShowIndex", new SqlParameter("@num", accNum)));
        }

        /// <summary>The plan, a row for each account it backs up.</summary>
        public UFTable GetBackupPlans(string planId)
        {
            return SystemSession.Run(s => s.findTable(Plans + " join EAP_BackupPlanAccount a on a.plan_ID=p.plan_ID where p.plan_ID=@id", new SqlParameter("@id", planId)));
        }

        public bool CheckExistID(string id)
        {
            return SystemSession.Run(s => Convert.ToInt32(s.executeScalar("select count(*) from EAP_BackupPlan where plan_ID=@id", new SqlParameter("@id", id)))) > 0;
        }

        public void DeleteBackupPlan(string planId)
        {
            SystemSession.Run(s => s.executeNonQuery("delete from EAP_BackupPlanAccount where plan_ID=@id", new SqlParameter("@id", planId)) + s.executeNonQuery("delete from EAP_BackupPlan where plan_ID=@id", new SqlParameter("@id", planId)));
        }

        /// <summary>Takes the account out of the plan.</summary>
        public void DeleteBackupPlans(string planId, string accNum)
        {
            SystemSession.Run(s => s.executeNonQuery("delete from EAP_BackupPlanAccount where plan_ID=@id and cAcc_Num=@num", new SqlParameter("@id", planId), new SqlParameter("@num", accNum)));
        }

        /// <summary>The database server to back up on (IsLocal: this machine), from the site's config/DataBaseConfig.xml;
        /// no row without the file.</summary>
        public DataTable GetConfigTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("IsLocal", typeof(bool));
            table.Columns.Add("DatabaseServer", typeof(string));
            string file = Ufida.T.EAP.Aop.Util.Constants.getAbsolutePath("config/DataBaseConfig.xml");
            if (File.Exists(file))
            {
                string server = (string)XDocument.Load(file).Descendants("server").FirstOrDefault() ?? string.Empty;
                table.Rows.Add(new[] { "127.0.0.1", "localhost", ".", "(local)", Environment.MachineName }.Contains(server, StringComparer.OrdinalIgnoreCase), server);
            }
            return table;
        }

        /// <summary>Backs the data source up into bakPath.zip; answers the data sources not backed up (none).</summary>
        public List<string> BackupDatabaseWithImpersonation(string dsName, string bakPath, string bakName, string backupId)
        {
            new Ufida.T.SM.DBServerOperator.Util.ZipUtility { FileNamesToZIP = new ArrayList { Ufida.T.Stubs.SqlStandIn.FileOf(dsName) }, FileNameZipped = bakPath + ".zip" }.ZipFiles(null);
            return new List<string>();
        }

        /// <summary>The print footer: none is set.</summary>
        public UFTable GetPrintAdditionalInfo() { return new UFTable(); }

        /// <summary>Keeps the backup in the history (EAP_BackupHistory).</summary>
        public void InsertBackup(string dsName, DateTime backupTime, string accountName, string fileName, string backupPath, string operatorName, int backupType)
        {
            SystemSession.Run(s => s.executeNonQuery("insert into EAP_BackupHistory(DsName,BackupTime,AccountName,FileName,BackupPath,Operator,BackupType) values(@ds,@time,@name,@file,@path,@operator,@type)", new SqlParameter("@ds", dsName),
                new SqlParameter("@time", backupTime), new SqlParameter("@name", accountName), new SqlParameter("@file", fileName), new SqlParameter("@path", backupPath), new SqlParameter("@operator", operatorName), new SqlParameter("@type", backupType)));
        }

        public dynamic UpdatePrintAdditionalInfoForNewAcount(params object[] args) { return null; }
        /// <summary>The account's additional information: its row of EAP_Account (none without one).</summary>
        public Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo GetAdditionalInfo(string dsName)
        {
            DataTable account = SystemSession.Run(s => s.findDataTable("select * from EAP_Account where DsName=@ds", new SqlParameter("@ds", dsName)));
            if (account.Rows.Count == 0) return null;
            DataRow row = account.Rows[0];
            Guid id;
            return new Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo
            {
                AccountId = Guid.TryParse(Convert.ToString(row["AccountID"]), out id) ? id : Guid.Empty,
                AccountNum = Convert.ToString(row["cAcc_Num"]),
                AccountName = Convert.ToString(row["cAcc_Name"]),
                AccountAdminName = Convert.ToString(row["cAcc_MasterName"]),
                CompanyName = Convert.ToString(row["CompanyName"]),
                TaxNum = Convert.ToString(row["CompanyTax"]),
                DsName = dsName,
                Year = row["iYear"] == DBNull.Value ? 0 : Convert.ToInt32(row["iYear"]),
                Duration = row["iDuration"] == DBNull.Value ? 0 : Convert.ToInt32(row["iDuration"]),
                State = row["cState"] == DBNull.Value ? 0 : Convert.ToInt32(row["cState"]),
                Version = Convert.ToString(row["version"]),
                VersionNum = Convert.ToString(row["VersionNo"])
            };
        }

        /// <summary>Writes the account's additional XML (AdditionalXml.xml: its row of EAP_Account as BackupFileAdditionalInfo, the file a
        /// backup carries and the restore's UploadXml takes) into the folder path, zipped to fileName.zip beside it (path is that folder
        /// and fileName, whose folder the caller hands out), the folder removed; answers the data sources not backed up (the data source, without a row of EAP_Account).</summary>
        public List<string> BackupAdditionalXml(string dsName, string path, string fileName)
        {
            Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo info = GetAdditionalInfo(dsName);
            if (info == null) return new List<string> { dsName };
            // the caller's paths are spelt the Windows way
            string folder = path.Replace('\\', Path.DirectorySeparatorChar);
            string zip = Path.Combine((path.EndsWith(fileName) ? path.Substring(0, path.Length - fileName.Length) : path).Replace('\\', Path.DirectorySeparatorChar), fileName + ".zip");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            string xml = Path.Combine(folder, "AdditionalXml.xml");
            File.WriteAllText(xml, info.ToString(), new System.Text.UTF8Encoding(false));
            new Ufida.T.SM.DBServerOperator.Util.ZipUtility { FileNamesToZIP = new ArrayList { xml }, FileNameZipped = zip }.ZipFiles(null);
            Directory.Delete(folder, true);
            return new List<string>();
        }
        public dynamic GetDataId(params object[] args) { return null; }
        /// <summary>The folder a backup goes to by default: the data folder, where the data sources' files lie.</summary>
        public string GetDataRoot() { return Ufida.T.EAP.Login.AccountManager.GPath; }

        /// <summary>Whether the database server backed up on is this machine (it is, without a configuration).</summary>
        public bool IsLocal()
        {
            DataTable config = GetConfigTable();
            return config.Rows.Count == 0 || (bool)config.Rows[0]["IsLocal"];
        }

        public dynamic CheckDb(params object[] args) { return null; }
        public dynamic UpdateBackupPlansVersion(params object[] args) { return null; }
        public dynamic AfterRestoreDatabaseForCreateByDsName(params object[] args) { return null; }
        /// <summary>Zips the files named into zipPath.</summary>
        public void Compression(ArrayList files, string zipPath)
        {
            new Ufida.T.SM.DBServerOperator.Util.ZipUtility { FileNamesToZIP = files, FileNameZipped = zipPath }.ZipFiles(null);
        }
    }
}
