// Stand-in (037): platform types of Ufida.T.EAP.CloudAuthentication.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.CloudAuthentication.Interface
{
    /// <summary>
    /// A grid column that offers a drop-down list. Items is created with the column and has no
    /// setter, so callers add entries to it rather than replace it.
    /// </summary>
    public class ComboColumn : Ufida.T.EAP.WebControls.Grid.TongColumn
    {
        /// <summary>
        /// Enable and OnComboClick are dynamic, so any value is accepted and checked only at run
        /// time.
        /// </summary>
        public dynamic Enable { get; set; }
        public List<Lanmeria.EAP.TSystem.Web.UI.WebControls.ListItem> Items { get; } = new List<Lanmeria.EAP.TSystem.Web.UI.WebControls.ListItem>();
        public dynamic OnComboClick { get; set; }
    }

    /// <summary>
    /// Most members here take params object[] and return dynamic, so the compiler checks neither
    /// their arguments nor their results.
    /// </summary>
    public interface IAuthentication
    {
        dynamic CheckActiveProduct(params object[] args);
        dynamic FindOrgSubAppDetailInfoList(params object[] args);
    }

    public interface ISaasAuthentication
    {
        dynamic GetSaasAuthenticationInfo(params object[] args);
        Tuple<string, string> GetOrderOrgIdByCardNo(string cardNo);
        dynamic GetSaasAuthenticationInfoByCDKey(params object[] args);
        void UnBindBuyInfoByCardNo(Dictionary<string, object> info);
        void BindBuyInfoByCardNo(Dictionary<string, object> info);
        dynamic ChangeOrgActivator(params object[] args);
        /// <summary>
        /// Along with the version type, a message comes back through the out parameter.
        /// </summary>
        Ufida.T.EAP.DataStruct.Context.VersionTypeEnum GetVersionType(string cardNo, string cdKey, out string message);
        bool IsDemoCard(params object[] args);
    }

    public interface ITAPPService
    {
        Ufida.T.EAP.Aop.BackService.TAPPInfo GetTAppInfoByAppno(string appno);
    }
}
