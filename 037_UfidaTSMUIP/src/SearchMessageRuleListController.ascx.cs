/*
 * List page for search message rules. FindPage narrows the query three ways: by search-plan items
 * that cannot be turned into SQL, by the message objects the user may see, and by an optional
 * MessageObject query-string value. It then pages the results through the rule service. Delete
 * removes the rule's search plan, its attachments and then the rule itself. GetIsEnabeEdit decides
 * whether a rule may be edited when its message object has a weixin setting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Lanmeria.TP.SM.UIP;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Smart.Web.UI.WebControls;
using Ufida.T.BAP.Web.BaseInfo.Base;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Exceptions;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Data;
using AjaxPro;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.DataStruct.Context;
namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 意见箱列表
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.MessageCenter_SYS2515")]
    public class SearchMessageRuleListController : BaseInfoListController<IEntityService<SearchMessageRuleDTO>, SearchMessageRuleDTO>
    {
        private ISearchMessageRule searchMessageRule = ServiceFactory.getService<ISearchMessageRule>();

        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            System.Text.StringBuilder temp = new StringBuilder();

            ISearchService searchSvr = ServiceFactory.getService<ISearchService>();
            // Loads the user's current common search plan for the "SearchMessageRuleCondition"
            // condition.
            SearchPlan searchPlan = searchSvr.GetCurrentSearchPlan("SearchMessageRuleCondition", SearchStyle.CommonSearch);
            System.Collections.Generic.List<SearchPlanItem> list = searchPlan.SearchPlanItems as System.Collections.Generic.List<SearchPlanItem>;
            foreach (SearchPlanItem planItem in list)
            {
                // Only items that cannot be expressed in SQL and whose begin value is "1" are
                // added, joined with "or".
                if (!planItem.SearchItem.CtrlInfo.CanSQL && planItem.BeginValue == "1")
                {
                    temp.Append(planItem.SearchItem.FieldName + "='" + planItem.BeginValue + "' or ");
                }
            }

            if (!string.IsNullOrEmpty(temp.ToString()))
            {
                // Strips the trailing " or". Two items A and B give "(A='1' or B='1')", and an
                // existing filter X becomes "(A='1' or B='1') and X".
                whereOql = "(" + temp.ToString().TrimEnd().TrimEnd('o', 'r') + ")" + (string.IsNullOrWhiteSpace(whereOql) ? string.Empty : " and " + whereOql);
            }

            // Non-admin users never see '51050' or any message object whose dalrevik flag is "1";
            // flagged ids 7 and 9 give "MessageObject not in ('51050','7','9')".
            if (!searchMessageRule.IsAdmin())
            {
                DataTable dt = searchMessageRule.GetSearchMsgSetting();
                StringBuilder strWhere = new StringBuilder();
                strWhere.Append("'51050'");
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["dalrevik"].ToString() == "1")
                    {
                        if (strWhere.Length > 0)
                        {
                            strWhere.Append(",");
                        }
                        strWhere.Append("'" + dr["id"].ToString() + "'");
                    }
                }
                if (string.IsNullOrWhiteSpace(whereOql))
                {
                    whereOql = "MessageObject not in (" + strWhere.ToString() + ")";
                }
                else
                {
                    whereOql = "(MessageObject not in (" + strWhere.ToString() + ")) and " + whereOql;
                }
            }
            else
            {
                string messageObject = GetQueryString("MessageObject");
                if (!string.IsNullOrWhiteSpace(messageObject))
                {
                    // Doubles single quotes so the value stays inside the quoted literal.
                    messageObject = messageObject.Replace("'", "''");
                    if (string.IsNullOrWhiteSpace(whereOql))
                    {
                        whereOql = "MessageObject='" + messageObject + "'";
                    }
                    else
                    {
                        whereOql = "(MessageObject='" + messageObject + "')  and " + whereOql;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(whereOql))
                    {
                        // Admins without a MessageObject filter see everything except '51050'.
                        whereOql = "MessageObject not in ('51050')";
                    }
                    else
                    {
                        whereOql = "MessageObject not in ('51050') and " + whereOql;
                    }
                }
            }

            // TotalCount and TotalPage are filled through out parameters for the paging bar.
            UFTable table = this.searchMessageRule.FindFieldPage(out this.TotalCount, out this.TotalPage, selectedFields, whereOql, this.PageIndex, this.PageSize);

            return table;
        }

        /// <summary>
        /// The steps run in sequence: search plan, then attachments keyed by the rule id, then the
        /// rule. If an earlier step throws, the later ones do not run.
        /// </summary>
        public override void Delete(SearchMessageRuleDTO dto)
        {
            // 删除搜索方案
            if (dto.SearchPlanID != null)
            {
                ISearchService searchSvr = ServiceFactory.getService<ISearchService>();
                searchSvr.DeleteSearchPlanInfo(dto.SearchPlanID.ToString());

            }

            // 删除附件
            IAttachmentService attachmentSvr = ServiceFactory.getService<IAttachmentService>();
            attachmentSvr.DeleteAttachment(string.Empty, dto.ID.ToString());

            this.searchMessageRule.Delete(dto);
        }

        public override SearchMessageRuleDTO FindById(object id)
        {
            return this.searchMessageRule.FindById(id.ToString());
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/MessageCenter/Js/SearchMessageRuleList.js");

            AddJsFile("SM/js/SM-zn-CN.js");
        }

        protected override void InitFunction()
        {
            base.InitFunction();
            // The ReceiversUpdates button is hidden here only without that permission, but
            // ProcessPeriodCarry hides it unconditionally.
            if (!MessageCenterHelper.IsHasUpdatesReceiversAuth())
            {
                this.UiFunction.SetFunction("ReceiversUpdates", FunctionState.Invisible);
            }
        }

        /// <summary>
        /// 跨期处理（子类重写）
        /// </summary>
        public override void ProcessPeriodCarry()
        {
            base.ProcessPeriodCarry();

            this.UiFunction.SetFunction("ReceiversUpdates", FunctionState.Invisible);
        }

        [AjaxMethod]
        public bool GetIsEnabeEdit(string id)
        {
            // Editing is allowed by default. Only when the rule's message object has weixin set to
            // "1" in the settings does the result depend on the user being in the authorized list
            // and on IsHasOwnOpenWx.
            bool isEnableEdit = true;
            var dto = FindById(id);
            DataTable msgsettdt = searchMessageRule.GetSearchMsgSetting();
            bool IsHasWSetting = false;
            foreach (DataRow dr in msgsettdt.Rows)
            {
                if (dr["weixin"].ToString() == "1" && string.Compare(dr["id"].ToString(), dto.MessageObject.Id, true) == 0)
                {
                    IsHasWSetting = true;
                    break;
                }
            }
            if (IsHasWSetting)
            {
                //取出授权的用户
                ISearchMessageRule weixin = ServiceFactory.getService<ISearchMessageRule>();
                IList<string> list = weixin.GetUserIdsByWeixinAuth();
                IUser user = TPContext.Current.User;
                UserInfo u = user as UserInfo;
                if (!list.Contains(u.UserID))
                {
                    isEnableEdit = false; //不在授权范围内
                }
                else
                {
                    isEnableEdit = weixin.IsHasOwnOpenWx();
                }
            }

            return isEnableEdit;
        }
    }
}
