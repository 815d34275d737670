/*
 * Server-side controller for the message center's list of voucher message rules, built on
 * BaseInfoListController. FindPage wraps the incoming condition with fixed filters and the
 * first-level search plan flags before paging through IVoucherMessageRule, which also serves
 * FindById and Delete. Delete also removes the rule's search plan and attachments, and the
 * remaining overrides add the page's scripts and switch on the ReceiversUpdates function.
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
    /// 表示消息中心的单据消息规则列表控制器
    /// </summary>    
    [ClientObject("Ufida.T.SM.Client.MessageCenter_SYS2501")]
    public class VoucherMessageRuleListController : BaseInfoListController<Ufida.T.BAP.Base.IEntityService<VoucherMessageRuleDTO>, VoucherMessageRuleDTO>
    {
        /// <summary>
        /// Resolved when the controller is constructed and used by every data method below.
        /// </summary>
        private IVoucherMessageRule voucherMessageRule = ServiceFactory.getService<IVoucherMessageRule>();

        /// <summary>
        /// 标准查询方法.
        /// </summary>
        /// <param name="selectedFields">选取的字段.</param>
        /// <param name="whereOql">OQL条件部分.</param>
        /// <returns>分页后的UFTable列表数据.</returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            // Collects the first-level search plan items that are not SQL-capable and are set to
            // "1", each written as FieldName='1' followed by or.
            StringBuilder conditionstring = new StringBuilder();
            //获取一级条件
            IList<SearchPlanItem> list = ServiceFactory.getService<ISearchService>().GetCurrentSearchPlan("VoucherMessageRuleCondition", SearchStyle.First).SearchPlanItems;
            foreach (SearchPlanItem item in list)
            {
                if (!item.SearchItem.CtrlInfo.CanSQL && item.BeginValue == "1")
                {
                    conditionstring.Append(item.SearchItem.FieldName + "='" + item.BeginValue + "' or ");
                }
            }
            // Limits rules to message objects whose code is in sm_vouchertype rows with datatype 1
            // or 3, not disabled and visible in the message center. The string ends in and, so the
            // incoming condition is appended after it.
            string whereStr = " VoucherMessageRuleDTO.MessageObject.Code in ( Select Code  from  sm_vouchertype where  (datatype=1 or datatype=3) and disabled=0 and ismessagecentervisible=1 ) and ";
            //一级条件设置
            if (!string.IsNullOrEmpty(conditionstring.ToString()))
            {
                // TrimEnd() drops the trailing space and TrimEnd('o','r') drops the dangling or.
                // For example, "A='1' or B='1' or " becomes "A='1' or B='1'" inside the
                // parentheses; the closing quote stops the character trim, so field names ending
                // in o or r are untouched.
                whereOql = " Category='944'   and isVisiable=1    and (" + conditionstring.ToString().TrimEnd().TrimEnd('o', 'r') + ") and " + whereStr + whereOql;
            }
            else
            {
                whereOql = " Category='944'  and isVisiable=1   and " + whereStr + whereOql;
            }

            // Paging uses the base class PageIndex and PageSize and writes TotalCount and
            // TotalPage back into its fields.
            return this.voucherMessageRule.FindFieldPage(out this.TotalCount, out this.TotalPage, selectedFields, whereOql, this.PageIndex, this.PageSize);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto">业务实体DTO</param>
        public override void Delete(VoucherMessageRuleDTO dto)
        {
            // The rule is deleted first and the search plan and attachments afterwards, so if a
            // later step throws, the rule is already gone.
            this.voucherMessageRule.Delete(dto);

            if (dto.SearchPlanID != null)
            {
                Ufida.T.EAP.QueryExt.Interface.ISearchService service = ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();
                service.DeleteSearchPlanInfo(dto.SearchPlanID.ToString());
            }

            Ufida.T.EAP.VoucherExt.Interface.IAttachmentService attachmentService = ServiceFactory.getService<Ufida.T.EAP.VoucherExt.Interface.IAttachmentService>();
            string id = "SYS2501";
            // Attachments are keyed by SYS2501 (the same code as in the ClientObject name), an
            // underscore and the rule ID, with an empty first argument.
            attachmentService.DeleteAttachment(string.Empty, id + "_" + dto.ID);
        }

        /// <summary>
        /// 按id查找业务实体DTO
        /// </summary>
        /// <param name="id">业务实体id</param>
        /// <returns>业务实体DTO</returns>
        public override VoucherMessageRuleDTO FindById(object id)
        {
            // A null id throws at ToString.
            VoucherMessageRuleDTO dto = this.voucherMessageRule.FindById(id.ToString());

            return dto;
        }

        /// <summary>
        /// 子类可以重写该方法导入自己的js文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("SM/MessageCenter/Js/VoucherMessageRuleList.js");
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
