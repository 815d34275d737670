// Stand-in (037): platform types of Ufida.T.SM.Interface.MultiCompany that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Interface.MultiCompany
{
    public interface IMultiCompanyClass
    {
        dynamic AddToDefaultClass(params object[] args);
        dynamic SetAccounts(params object[] args);
        dynamic Get(params object[] args);
        dynamic DeleteAccounts(params object[] args);
        dynamic GetAll(params object[] args);
        dynamic Save(params object[] args);
        dynamic Delete(params object[] args);
        dynamic UpdateAccountName(params object[] args);
        dynamic AddMultiCompanyClass(params object[] args);
        List<Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassMapDTO> GetSetAccounts(int? classId, string cardNo);
    }

    public interface IProductPolicy
    {
        List<Ufida.T.EAP.ErrorInfo.BusinessException> CanUpgrade(object context);
        List<Ufida.T.EAP.ErrorInfo.BusinessException> CanCreateAccount(object context);
    }

    public class ProductPolicy : IProductPolicy
    {
        /// <summary>The product policy: no licence is here, so creating and upgrading an account are refused.</summary>
        private static List<Ufida.T.EAP.ErrorInfo.BusinessException> Refused(string what) { return new List<Ufida.T.EAP.ErrorInfo.BusinessException> { new Ufida.T.EAP.ErrorInfo.BusinessException(what + ": no licence (not bought)") }; }
        public List<Ufida.T.EAP.ErrorInfo.BusinessException> CanUpgrade(object context) { return Refused("upgrade"); }
        public List<Ufida.T.EAP.ErrorInfo.BusinessException> CanCreateAccount(object context) { return Refused("create account"); }
    }
}
