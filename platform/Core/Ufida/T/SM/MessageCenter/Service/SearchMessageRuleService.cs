/*
 * Search rules are stored through MessageRuleService under their own receiver code, while the
 * other ISearchMessageRule members read settings, seats and user IDs. Settings come from the
 * account session and user IDs from the system data source; the remaining dynamic queries return
 * fixed values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.SM.MessageCenter.Service
{
    /// <summary>
    /// 查询（报表订阅）消息规则：报表的订阅设置在账套库 SM_SearchMsgSetting（id, dalrevik）。
    /// 订阅报表的购买人数来自购买信息：这里没有购买（0 人，未购买）；只有测试可以设 BoughtSeats。
    /// 功能权限不在这里保存：系统库 eap_user 的用户都算持有订阅报表的功能权限。规则存于 SM_SearchMessageRule（MessageRuleService）；
    /// 其余成员与服务替身答得一样（空）。
    /// </summary>
    public class SearchMessageRuleService : MessageRuleService<Ufida.T.SM.MessageCenter.DTO.SearchMessageRuleDTO>, ISearchMessageRule
    {
        public SearchMessageRuleService() : base("947") { }

        /// <summary>
        /// Static, so it is shared by every instance; at zero, GetCompanyBuyInfoByProductId returns
        /// null.
        /// </summary>
        public static int BoughtSeats { get; set; }

        public Tuple<int, string, string> GetCompanyBuyInfoByProductId() { return BoughtSeats == 0 ? null : Tuple.Create(BoughtSeats, "", ""); }

        public IList<string> GetUserIdsByFunctionAuth()
        {
            // Uses a user-control transaction session on the system data source rather than the
            // account session; a null id becomes an empty string.
            return DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource).findDataTable("select id from eap_user").Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        public DataTable GetSearchMsgSetting() { return DBSessionFactory.getDBSession().findDataTable("select id, dalrevik from SM_SearchMsgSetting"); }

        public dynamic GetUserIdsByCsp(params object[] args) { return null; }
        public dynamic GetUserIdsByWeixinAuth(params object[] args) { return null; }
        public dynamic IsOpenDalrevikOrStart(params object[] args) { return 0; }
        public dynamic GetCspSubsRptStatus(params object[] args) { return 0; }
        public dynamic GetRptPointIdDic(params object[] args) { return null; }
        public dynamic GetDataTable(params object[] args) { return null; }
        public dynamic IsAdmin(params object[] args) { return false; }
        public dynamic IsHasOwnOpenWx(params object[] args) { return false; }
    }
}
