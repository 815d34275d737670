// Stand-in (037): platform types of Ufida.T.SM.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface
{
    /// <summary>
    /// Clears an account's data for the chosen enum items in the data source dsName, and returns
    /// the result as a string.
    /// </summary>
    public interface IAccountClear
    {
        string ClearAccount(List<Ufida.T.EAP.Domains.EnumItem> itemList, string dsName);
    }

    /// <summary>备份到 OSS：设置（OSS 与各账套的备份时间）及备份服务报回的结果</summary>
    public interface IBackup2OssSet
    {
        void SetBackup2OssRecord(Ufida.T.SM.DTO.Backup2OssRecord record);
        void Save(Ufida.T.EAP.Aop.Backup2OssSetInfo info);
        /// <summary>
        /// Returns whether the given endpoint, key pair and bucket check out.
        /// </summary>
        bool VerifyUrl(string url, string accessKeyID, string accessKeyScret, string bucketID);
        Ufida.T.EAP.Aop.Backup2OssSetInfo GetBackup2OssSetInfo();
        List<Ufida.T.SM.DTO.Backup2OssRecord> GetBackup2OssRecord();
    }

    /// <summary>
    /// Looks up a print solution by its type id, which is passed untyped as object.
    /// </summary>
    public interface IPrintSolution
    {
        Ufida.T.SM.DTO.PrintSolutionDTO FindBySolutionTypeID(object typeId);
    }

    /// <summary>
    /// Retail-side checks and actions: whether the CC app or BC retail is open for a data source,
    /// printer sync, tax number update, and reading, listing and switching the open user.
    /// </summary>
    public interface ISMRetailService
    {
        bool IsOpenCCApp(string dsName);
        /// <summary>
        /// Members typed dynamic with params object[] accept any argument list, so neither the
        /// count nor the types of arguments are checked at compile time.
        /// </summary>
        dynamic BatchSyncPrinterById(params object[] args);
        dynamic ClearDomainNameCache(params object[] args);
        dynamic BatchSyncPrinter(params object[] args);
        bool IsOpenBCRetailByDsName(string dsName);
        dynamic UpdateTaxNo(params object[] args);
        string GetOpenUser();
        List<string> GetChangeUsers();
        bool ChangeOpenUser(string userName);
    }

    public interface ITraceService
    {
        /// <summary>
        /// Clears temporary tables; like the other dynamic members, it accepts any arguments.
        /// </summary>
        dynamic ClearTempTable(params object[] args);
    }
}
