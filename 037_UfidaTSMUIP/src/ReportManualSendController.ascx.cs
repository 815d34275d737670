/*
 * Card page for a manual report-send rule. InitDate looks up the current user's rule using the
 * menuCode and rptName query-string values. Its id then becomes IdMessageRule.
 */
using System;
using AjaxPro;
using System.Collections.Generic;

using System.Web.UI.WebControls;
using Lanmeria.TP.SM.UIP;
using Ufida.T.UIP.SM.MessageCenter;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.EAP.DataStruct.Context;
namespace Ufida.T.SM.UIP
{
    public class ReportManualSendController : MessageCenterCardTemplate<IReportManualSend, ReportManualSendRuleDTO>
    {
        IReportManualSend reportManualSendService = ServiceFactory.getService<IReportManualSend>();

        protected override string MenuCode
        {
            get
            {
                // Null when the query string has no menuCode.
                return this.Request.QueryString["menuCode"];
            }
        }

        protected override void InitDate()
        {
            base.InitDate();
            // The lookup runs only when menuCode is present; otherwise whatever base.InitDate set
            // stays as CurrentDTO.
            if (!string.IsNullOrEmpty(MenuCode))
            {
                this.CurrentDTO = GetCurrentDTO();
            }

            if (this.CurrentDTO != null)
            {
                IdMessageRule = this.CurrentDTO.ID.ToString();
            }
        }

        protected override void RegisterEvent()
        {
            // Registers CardHelper with AjaxPro so the page script can call its methods.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CardHelper));
        }

        private ReportManualSendRuleDTO GetCurrentDTO()
        {
            string rptName = Request.QueryString["rptName"];
            IUser user = TPContext.Current.User;
            String oql = String.Format(
                " [ReportManualSendRuleDTO].code=@code and [ReportManualSendRuleDTO].name=@name and [ReportManualSendRuleDTO].iduser=@userid");
            var parames = new Dictionary<string, object>();
            parames.Add("@code", this.MenuCode);
            parames.Add("@name", rptName);
            parames.Add("@userid", user.UserID);
            UFTable table = reportManualSendService.FindTable("id", oql, parames);
            if (table != null && table.DataTable != null && table.DataTable.Rows.Count > 0)
            {
                return reportManualSendService.FindById(table.DataTable.Rows[0]["id"].ToString());
            }
            else
            {
                return null;
            }
        }
    }
}
