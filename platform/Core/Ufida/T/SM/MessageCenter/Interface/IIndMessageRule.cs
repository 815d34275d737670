// Stand-in (037): platform types of Ufida.T.SM.MessageCenter.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public interface IIndMessageRule
    {
        dynamic Delete(params object[] args);
        dynamic FindById(params object[] args);
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }

    public interface ISearchMessageRule
    {
        System.Data.DataTable GetSearchMsgSetting();
        dynamic GetUserIdsByCsp(params object[] args);
        IList<string> GetUserIdsByFunctionAuth();
        dynamic GetUserIdsByWeixinAuth(params object[] args);
        dynamic IsOpenDalrevikOrStart(params object[] args);
        dynamic GetCspSubsRptStatus(params object[] args);
        dynamic GetRptPointIdDic(params object[] args);
        dynamic FindById(params object[] args);
        dynamic Update(params object[] args);
        dynamic GetDataTable(params object[] args);
        Tuple<int, string, string> GetCompanyBuyInfoByProductId();
        dynamic IsAdmin(params object[] args);
        dynamic IsHasOwnOpenWx(params object[] args);
        dynamic Delete(params object[] args);
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }

    public interface IWarningMessageRule
    {
        dynamic FindById(params object[] args);
        dynamic Update(params object[] args);
        dynamic Delete(params object[] args);
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }
}
