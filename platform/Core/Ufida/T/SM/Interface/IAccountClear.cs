// Stand-in (037): platform types of Ufida.T.SM.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface
{
    public interface IAccountClear
    {
        string ClearAccount(List<Ufida.T.EAP.Domains.EnumItem> itemList, string dsName);
    }

    public interface IBackup2OssSet
    {
        dynamic SetBackup2OssRecord(params object[] args);
        dynamic Save(params object[] args);
        dynamic VerifyUrl(params object[] args);
        dynamic GetBackup2OssSetInfo(params object[] args);
        dynamic GetBackup2OssRecord(params object[] args);
    }

    public interface IPrintSolution
    {
        Ufida.T.SM.DTO.PrintSolutionDTO FindBySolutionTypeID(object typeId);
    }

    public interface ISMRetailService
    {
        dynamic IsOpenCCApp(params object[] args);
        dynamic BatchSyncPrinterById(params object[] args);
        dynamic ClearDomainNameCache(params object[] args);
        dynamic BatchSyncPrinter(params object[] args);
        dynamic IsOpenBCRetailByDsName(params object[] args);
        dynamic UpdateTaxNo(params object[] args);
        string GetOpenUser();
        List<string> GetChangeUsers();
        bool ChangeOpenUser(string userName);
    }

    public interface ITraceService
    {
        dynamic ClearTempTable(params object[] args);
    }
}
