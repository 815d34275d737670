// Stand-in (037): the members of IBack that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.Account.Interface
{
    public partial interface IBack
    {
        /// <summary>
        /// BackService stores each call as one row of EAP_BackupHistory, keeping backupType as
        /// given.
        /// </summary>
        void InsertBackup(string dsName, DateTime backupTime, string accountName, string fileName, string backupPath, string operatorName, int backupType);
        System.Data.DataTable GetConfigTable();
        /// <summary>
        /// BackService zips the data source's file to bakPath plus ".zip" and returns the data
        /// sources it did not back up, which is an empty list on success.
        /// </summary>
        List<string> BackupDatabaseWithImpersonation(string dsName, string bakPath, string bakName, string backupId);
        dynamic UpdatePrintAdditionalInfoForNewAcount(params object[] args);
        void DeleteBackupPlan(string planId);
        Ufida.T.EAP.Data.UFTable GetBackupPlan();
        /// <summary>
        /// The two overloads differ in meaning: by account number, they return the plans that
        /// include that account; by plan id, one row for each account of that plan.
        /// </summary>
        Ufida.T.EAP.Data.UFTable GetBackupPlans(int accNum);
        Ufida.T.EAP.Data.UFTable GetBackupPlans(string planId);
        void DeleteBackupPlans(string planId, string accNum);
        List<string> BackupAdditionalXml(string dsName, string path, string fileName);
        dynamic GetDataId(params object[] args);
        string GetDataRoot();
        bool IsLocal();
        dynamic CheckDb(params object[] args);
        dynamic UpdateBackupPlansVersion(params object[] args);
        dynamic AfterRestoreDatabaseForCreateByDsName(params object[] args);
        Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo GetAdditionalInfo(string dsName);
        void Compression(System.Collections.ArrayList files, string zipPath);
        bool CheckExistID(string id);
    }
}
