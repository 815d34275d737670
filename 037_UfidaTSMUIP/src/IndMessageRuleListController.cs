/*
 * Serves the list page for individual message rules and is bound to the client object for SYS2520.
 * All paging goes through the rule service. When the request's Action is Search, flags from the
 * current IndMessageRuleCondition plan that cannot be turned into SQL are OR-ed into a prefix
 * ahead of the incoming filter. Deleting a rule also removes its attachments. The ReceiversUpdates
 * function is hidden when the user lacks that permission, and always after period carry-forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Data;
using static Ufida.T.EAP.Excel.ExcelLibrary;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt;
using Ufida.T.EAP.VoucherExt.DTO;



namespace Ufida.T.SM.UIP
{
    [ClientObject("Ufida.T.SM.Client.MessageCenter_SYS2520")]
    public class IndMessageRuleListController : BaseInfoListController<IEntityService<IndMessageRuleDTO>, IndMessageRuleDTO>
    {
        private IIndMessageRule indMessageRule = ServiceFactory.getService<IIndMessageRule>();

        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            if (string.Equals(GetQueryString("Action"), "Search", StringComparison.OrdinalIgnoreCase))
            {
                StringBuilder sbOql = new StringBuilder();


                SearchPlan searchPlanCustom = ServiceFactory.getService<ISearchService>().GetCurrentSearchPlan("IndMessageRuleCondition");
                // 构造SearchPlan
                IList<SearchPlanItem> searchPlan = searchPlanCustom.SearchPlanItems;
                foreach (SearchPlanItem spi in searchPlan)
                {
                    // Only items the search framework cannot translate to SQL are handled here,
                    // and only when their begin value is "1". For example, two such flags A and B
                    // build A='1' or B='1' or .
                    if (!spi.SearchItem.CtrlInfo.CanSQL)
                    {
                        if (spi.BeginValue == "1")
                        {
                            sbOql.Append(spi.SearchItem.FieldName + "='" + spi.BeginValue + "' or ");
                        }
                    }

                }

                if (!string.IsNullOrEmpty(sbOql.ToString()))
                {
                    // TrimEnd() drops the trailing space, then TrimEnd on 'o' and 'r' removes the
                    // dangling "or". This works because each term ends in a quote. The example
                    // becomes (A='1' or B='1' ) and <incoming filter>.
                    whereOql = "(" + sbOql.ToString().TrimEnd().TrimEnd("or".ToCharArray()) + ") and " + whereOql;
                }
            }

            // The service fills TotalCount and TotalPage through out parameters for the paging UI.
            return indMessageRule.FindFieldPage(out TotalCount, out TotalPage, selectedFields, whereOql, PageIndex, PageSize);
        }

        public override void Delete(IndMessageRuleDTO dto)
        {
            indMessageRule.Delete(dto);

            IAttachmentService attachmentService = ServiceFactory.getService<IAttachmentService>();
            string appCode = "SYS2520";
            // Attachments are removed after the rule, under the key SYS2520_<ID>; for example,
            // rule 15 uses SYS2520_15.
            attachmentService.DeleteAttachment(string.Empty, appCode + "_" + dto.ID);

        }

        public override IndMessageRuleDTO FindById(object id)
        {
            // id must be non-null, since it is passed to the service as a string.
            return indMessageRule.FindById(id.ToString());
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/MessageCenter/Js/IndMessageRuleList.js");
            AddJsFile("SM/js/SM-zn-CN.js");
        }

        protected override void InitFunction()
        {
            base.InitFunction();
            // ReceiversUpdates is hidden only when the permission check fails; otherwise it keeps
            // the state the base set.
            if (!MessageCenterHelper.IsHasUpdatesReceiversAuth())
            {
                UiFunction.SetFunction("ReceiversUpdates", FunctionState.Invisible);
            }
        }

        public override void ProcessPeriodCarry()
        {
            base.ProcessPeriodCarry();
            // After period carry-forward the function is hidden unconditionally, whatever the
            // permission.
            UiFunction.SetFunction("ReceiversUpdates", FunctionState.Invisible);
        }
    }
}
