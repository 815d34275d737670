// Stand-in (037): platform types of Ufida.T.SM.MessageCenter.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.MessageCenter.Interface
{
    using Ufida.T.SM.MessageCenter.DTO;

    /// <summary>
    /// Personal rule store; in IndMessageRuleService, CreateBeforeDelete removes the rule and its
    /// receivers, then recreates them under the same ID.
    /// </summary>
    public interface IIndMessageRule
    {
        void Create(IndMessageRuleDTO dto);
        void CreateBeforeDelete(IndMessageRuleDTO dto);
        bool IsExist(string code);
        void Delete(IndMessageRuleDTO dto);
        IndMessageRuleDTO FindById(string id);
        /// <summary>
        /// Returns one page of selectedFields rows matching whereOql and reports the total row and
        /// page counts through the out parameters.
        /// </summary>
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }

    /// <summary>
    /// Search-rule contract; SearchMessageRuleService answers each dynamic member with a fixed
    /// null, 0 or false.
    /// </summary>
    public interface ISearchMessageRule
    {
        System.Data.DataTable GetSearchMsgSetting();
        dynamic GetUserIdsByCsp(params object[] args);
        /// <summary>
        /// In SearchMessageRuleService, every ID in the system database's eap_user table.
        /// </summary>
        IList<string> GetUserIdsByFunctionAuth();
        dynamic GetUserIdsByWeixinAuth(params object[] args);
        dynamic IsOpenDalrevikOrStart(params object[] args);
        dynamic GetCspSubsRptStatus(params object[] args);
        dynamic GetRptPointIdDic(params object[] args);
        void Create(SearchMessageRuleDTO dto);
        void CreateBeforeDelete(SearchMessageRuleDTO dto);
        bool IsExist(string code);
        SearchMessageRuleDTO FindById(string id);
        void Update(SearchMessageRuleDTO dto);
        dynamic GetDataTable(params object[] args);
        /// <summary>
        /// Null when no seats are bought; otherwise Item1 is the seat count and the two strings are
        /// empty.
        /// </summary>
        Tuple<int, string, string> GetCompanyBuyInfoByProductId();
        dynamic IsAdmin(params object[] args);
        dynamic IsHasOwnOpenWx(params object[] args);
        void Delete(SearchMessageRuleDTO dto);
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }

    /// <summary>
    /// Warning-rule contract; its Update goes straight to DTOPersister.Update, without the receiver
    /// handling that Create and Delete do.
    /// </summary>
    public interface IWarningMessageRule
    {
        void Create(WarningMessageRuleDTO dto);
        void CreateBeforeDelete(WarningMessageRuleDTO dto);
        bool IsExist(string code);
        WarningMessageRuleDTO FindById(string id);
        void Update(WarningMessageRuleDTO dto);
        void Delete(WarningMessageRuleDTO dto);
        Ufida.T.EAP.Data.UFTable FindFieldPage(out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize);
    }
}
