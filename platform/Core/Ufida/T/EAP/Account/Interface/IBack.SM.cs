// Stand-in (037): the members of IBack that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.Account.Interface
{
    public partial interface IBack
    {
        dynamic InsertBackup(params object[] args);
        System.Data.DataTable GetConfigTable();
        dynamic BackupDatabaseWithImpersonation(params object[] args);
        dynamic UpdatePrintAdditionalInfoForNewAcount(params object[] args);
        dynamic DeleteBackupPlan(params object[] args);
        dynamic GetBackupPlan(params object[] args);
        dynamic GetBackupPlans(params object[] args);
        dynamic DeleteBackupPlans(params object[] args);
        dynamic BackupAdditionalXml(params object[] args);
        dynamic GetDataId(params object[] args);
        dynamic GetDataRoot(params object[] args);
        dynamic IsLocal(params object[] args);
        dynamic CheckDb(params object[] args);
        dynamic UpdateBackupPlansVersion(params object[] args);
        dynamic AfterRestoreDatabaseForCreateByDsName(params object[] args);
        dynamic GetAdditionalInfo(params object[] args);
        dynamic Compression(params object[] args);
        bool CheckExistID(string id);
    }
}
