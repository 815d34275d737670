// Stand-in (037): platform types of Ufida.T.SM.Interface.MultiCompany that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.MultiCompany
{
    /// <summary>多公司分类：分类树及各分类的账套</summary>
    public interface IMultiCompanyClass
    {
        /// <summary>
        /// All four arguments are strings, so nothing at compile time stops them from being passed
        /// in the wrong order.
        /// </summary>
        void AddToDefaultClass(string accId, string accNum, string accName, string cardNo);
        /// <summary>
        /// SetAccounts and DeleteAccounts take an int class id and an array of string account ids.
        /// </summary>
        void SetAccounts(int classId, string[] accIds);
        List<Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassDTO> Get(int id, bool withChildren);
        void DeleteAccounts(int classId, string[] accIds);
        List<Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassDTO> GetAll(string cardNo);
        string Save(Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassDTO dto);
        void Delete(int id);
        void UpdateAccountName(string accId, string accName);
        dynamic AddMultiCompanyClass(params object[] args);
        /// <summary>
        /// classId is nullable, so the lookup can also run with only a card number.
        /// </summary>
        List<Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassMapDTO> GetSetAccounts(int? classId, string cardNo);
    }

    /// <summary>
    /// Both checks take an untyped context and answer with a list of business exceptions.
    /// </summary>
    public interface IProductPolicy
    {
        List<Ufida.T.EAP.ErrorInfo.BusinessException> CanUpgrade(object context);
        List<Ufida.T.EAP.ErrorInfo.BusinessException> CanCreateAccount(object context);
    }

    /// <summary>
    /// Refuses both operations every time: each call builds a new one-element list whose message is
    /// the action name plus a fixed note, for example "upgrade: no licence (not bought)". The
    /// context argument is never read.
    /// </summary>
    public class ProductPolicy : IProductPolicy
    {
        /// <summary>The product policy: no licence is here, so creating and upgrading an account are refused.</summary>
        private static List<Ufida.T.EAP.ErrorInfo.BusinessException> Refused(string what) { return new List<Ufida.T.EAP.ErrorInfo.BusinessException> { new Ufida.T.EAP.ErrorInfo.BusinessException(what + ": no licence (not bought)") }; }
        public List<Ufida.T.EAP.ErrorInfo.BusinessException> CanUpgrade(object context) { return Refused("upgrade"); }
        public List<Ufida.T.EAP.ErrorInfo.BusinessException> CanCreateAccount(object context) { return Refused("create account"); }
    }
}
