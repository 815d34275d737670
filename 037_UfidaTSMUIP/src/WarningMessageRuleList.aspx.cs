/*
 * Server-side controller for the list of warning message rules, paging through
 * IWarningMessageRule. FindPage combines three parts: the first-level search plan flags, the
 * incoming condition, and a list of message-object ids that GetWhereStr builds from the account
 * options switched on. When no option qualifies, the query is forced to match nothing. Delete
 * removes a rule's search plan before the rule, and the other overrides load scripts and enable
 * ReceiversUpdates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Consts;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.Resources;
using Ufida.T.EAP.SqlBuilder;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.OSS.Interface;
using Ufida.T.EAP.VoucherExt.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DynamicSql.QueryParameter;
using Ufida.T.EAP.DynamicSql;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using System.Collections;
using Ufida.T.EAP.RedisTool.Interface;


namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 表示消息中心的预警信息规则列表控制器
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.MessageCenter_SYS2510")]
    public class WarningMessageRuleListController : BaseInfoListController<Ufida.T.BAP.Base.IEntityService<WarningMessageRuleDTO>, WarningMessageRuleDTO>
    {
        /// <summary>
        /// Resolved when the controller is constructed and used by every data method below.
        /// </summary>
        private IWarningMessageRule warningMessageRule = ServiceFactory.getService<IWarningMessageRule>();

        /// <summary>
        /// 标准查询方法.
        /// </summary>
        /// <param name="selectedFields">选取的字段.</param>
        /// <param name="whereOql">OQL条件部分.</param>
        /// <returns>分页后的UFTable列表数据.</returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            // Collects the non-SQL first-level items set to "1", each written as FieldName='1'
            // followed by or.
            StringBuilder conditionstring = new StringBuilder();
            //获取一级条件
            IList<SearchPlanItem> list = ServiceFactory.getService<ISearchService>().GetCurrentSearchPlan("WarningMessageRuleCondition", SearchStyle.First).SearchPlanItems;
            foreach (SearchPlanItem item in list)
            {
                if (!item.SearchItem.CtrlInfo.CanSQL && item.BeginValue == "1")
                {
                    conditionstring.Append(item.SearchItem.FieldName + "='" + item.BeginValue + "' or ");
                }
            }
            //一级条件设置
            if (!string.IsNullOrEmpty(conditionstring.ToString()))
            {
                // The trailing or is trimmed, and the flags are placed in parentheses ahead of the
                // incoming condition; no fixed category filter is added here.
                whereOql = "(" + conditionstring.ToString().TrimEnd().TrimEnd('o', 'r') + ") and " + whereOql;
            }
            string messageobj = GetWhereStr();
            // With no enabled warning type, the whole condition, search flags included, is
            // replaced by an always-false test, so the page shows no rows.
            if (string.IsNullOrWhiteSpace(messageobj))
            {
                //有没开启的情况
                whereOql = "1!=1";
            }
            if (!string.IsNullOrWhiteSpace(messageobj))
            {
                // For ids 'a','b' this yields "WarningMessageRuleDTO.MessageObject.Id in
                // ('a','b')", followed by and and the earlier condition; an empty incoming
                // condition leaves only the id test.
                string messageStr = string.Format(" WarningMessageRuleDTO.MessageObject.Id in ( {0})  ", messageobj);
                if (string.IsNullOrWhiteSpace(whereOql))
                {
                    whereOql = messageStr;
                }
                else
                {
                    whereOql = messageStr + " and " + whereOql;
                }
            }
            return this.warningMessageRule.FindFieldPage(out this.TotalCount, out this.TotalPage, selectedFields, whereOql, this.PageIndex, this.PageSize);
        }

        /// <summary>
        /// Returns a comma-separated list of quoted ids of WarningMessageObject items whose code
        /// matches an enabled account option, or an empty string when no option is enabled. The
        /// enabled options use the same filter as the drop-down on the edit page.
        /// </summary>
        private string GetWhereStr()
        {

            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            string filter = " optiontype=3 and type='bool' and isvisible=1 and value=1 and isenable=1";
            IList<AccInformationDTO> list = service.GetAccountInfoList(filter);
            if (list == null || list.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            IEnumService enumservice = ServiceFactory.getService<IEnumService>();
            EnumObj enumObj = enumservice.getEnumByName("WarningMessageObject");
            EnumItem[] enumItems = enumservice.GetEnumItems(enumObj.Id, 0);

            // Builds in advance the quoted ids of the short-of-stock and out-of-stock items, whose
            // codes are compared ignoring case, for use with the UseHLStockWarning option.
            StringBuilder statringEnum = new StringBuilder();
            foreach (EnumItem enumItem in enumItems)
            {
                if (string.Compare(enumItem.Code, "UseShortOfStockWarning", true) == 0 || string.Compare(enumItem.Code, "UseOutOfStockWarning", true) == 0)
                {
                    if (statringEnum.Length == 0)
                    {
                        statringEnum.Append("'" + enumItem.Id + "'");
                    }
                    else
                    {
                        statringEnum.Append(",'" + enumItem.Id + "'");
                    }
                }
            }

            foreach (EnumItem item in enumItems)
            {
                foreach (AccInformationDTO info in list)
                {
                    if (info.Name.Equals(item.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        if (sb.Length == 0)
                        {
                            sb.Append("'" + item.Id.ToString() + "'");
                        }
                        else
                        {
                            sb.Append(",'" + item.Id.ToString() + "'");
                        }
                    }
                    // This check sits inside the enum loop, so when UseHLStockWarning is on, the
                    // stock ids are appended once per enum item and repeat in the result. This
                    // name comparison is case-sensitive.
                    if (info.Name == "UseHLStockWarning")
                    {
                        if (sb.Length == 0)
                        {
                            sb.Append(statringEnum.ToString());
                        }
                        else
                        {
                            sb.Append("," + statringEnum.ToString());
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto">业务实体DTO</param>
        public override void Delete(WarningMessageRuleDTO dto)
        {
            // The search plan is removed first and the rule second, and no attachments are
            // removed.
            if (dto.SearchPlanID != null)
            {
                Ufida.T.EAP.QueryExt.Interface.ISearchService service = ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();
                service.DeleteSearchPlanInfo(dto.SearchPlanID.ToString());
            }

            this.warningMessageRule.Delete(dto);
        }

        /// <summary>
        /// 按id查找业务实体DTO
        /// </summary>
        /// <param name="id">业务实体id</param>
        /// <returns>业务实体DTO</returns>
        public override WarningMessageRuleDTO FindById(object id)
        {
            // A null id throws at ToString.
            WarningMessageRuleDTO dto = this.warningMessageRule.FindById(id.ToString());

            return dto;
        }

        /// <summary>
        /// 子类可以重写该方法导入自己的js文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("SM/MessageCenter/Js/WarningMessageRuleList.js");
            this.AddJsFile("SM/js/SM-zn-CN.js");
        }

        /// <summary>
        /// 初始化场景控件的状态
        /// </summary>
        protected override void InitFunction()
        {
            base.InitFunction();
            // ReceiversUpdates is enabled only for users with that right; otherwise it keeps the
            // state the base class gave it.
            if (MessageCenterHelper.IsHasUpdatesReceiversAuth())
            {
                this.UiFunction.SetFunction("ReceiversUpdates", Ufida.T.BAP.Web.Base.FunctionState.Normal);
            }
        }

        /// <summary>
        /// 月结弹框后
        /// </summary>
        public override void ProcessPeriodCarry()
        {
            base.ProcessPeriodCarry();
            // After the period-carry dialog, ReceiversUpdates is enabled without the right check
            // that InitFunction makes.
            this.UiFunction.SetFunction("ReceiversUpdates", Ufida.T.BAP.Web.Base.FunctionState.Normal);
        }
    }
}
