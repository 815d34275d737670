/*
 * Drives the print center detail page that collects query conditions for a print solution.
 * CollectControls binds the page controls, reads the typeId request value and loads the matching
 * print solution, ending the response when none is found. InitControl then shows either the report
 * search control or the voucher search control, depending on the solution's type ID. When the
 * hidden button posts back, the click handler takes the SQL where clause built by the visible
 * control and records in the session whether it differs from the one stored last time. It then
 * writes a script that passes the clause and the parameter text to the parent frame. InitControl
 * and the click handler both need solutionDTO to have been set by CollectControls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using Ufida.T.BAP.Web.Base;

using System.Text;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.SM.DTO;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.SM.UIP;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.CommonDTO;

namespace Ufida.T.SM.UIP.Base
{
    /// <summary>
    /// 打印中心-报表/单据
    /// </summary>
    public class PrintCenterDetailBase : GenericTemplateControllerBase<Ufida.T.BAP.Base.IEntityService<PrintSolutionTypeDTO>, PrintSolutionTypeDTO>
	{

        /// <summary>
        /// Current user, read from TPContext on first use; its UserID prefixes every session key
        /// written by the click handler.
        /// </summary>
        private UserInfo userInfo;

        /// <summary>
        /// 打印类型ID
        /// </summary>
        protected string typeId = string.Empty;

        /// <summary>
        /// 打印方案服务接口
        /// </summary>
        protected IPrintSolution printSolution = ServiceFactory.getService<IPrintSolution>();

        /// <summary>
        /// 报表查询服务接口
        /// </summary>
        protected ISearchService plService = ServiceFactory.getService<ISearchService>();

        /// <summary>
        /// 报表查询方案
        /// </summary>
        protected Ufida.T.EAP.SearchControl.ReportSearchControl reportQueryPlan;

        /// <summary>
        /// 单据查询方案
        /// </summary>
        protected Ufida.T.EAP.SearchControl.SimpleSearchControl voucherQueryPlan;

        /// <summary>
        /// Posting this button runs btnReadySqlWhere_Click, which produces the where clause; the
        /// handler is attached in CollectControls.
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.WebControls.Button btnReadySqlWhere;

        /// <summary>
        /// 查询参数
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox txtParas;

        /// <summary>
        /// Receives inline script markup that reports load state and results to the parent frame.
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlGenericControl divScript;

        /// <summary>
        /// 打印方案DTO
        /// </summary>
		protected PrintSolutionDTO solutionDTO;

        /// <summary>
        /// 收集页面控件
        /// </summary>
        /// <param name="viewControls"></param>
        protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
        {
            // The user is looked up only once per controller instance.
            if (userInfo == null)
            {
                userInfo = TPContext.Current.User as UserInfo;
            }

            //绑定控件
            reportQueryPlan = viewControls["reportQueryPlan"] as Ufida.T.EAP.SearchControl.ReportSearchControl;
            // Both search controls are bound whatever the solution type, because InitControl
            // toggles the visibility of both.
            voucherQueryPlan = viewControls["voucherQueryPlan"] as Ufida.T.EAP.SearchControl.SimpleSearchControl;

            btnReadySqlWhere = viewControls["btnReadySqlWhere"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
            // Attaching the handler here is what lets the button's postback reach
            // btnReadySqlWhere_Click.
            this.btnReadySqlWhere.Click += new EventHandler(btnReadySqlWhere_Click);

            divScript = viewControls["divScript"] as Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlGenericControl;

            txtParas = viewControls["txtParas"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox;

            //初始化查询方案信息
            typeId = HttpGetter.GetString("typeId");

            // An empty or missing typeId skips the lookup, so solutionDTO stays null and the
            // response is ended below.
            if (!string.IsNullOrEmpty(typeId))
            {
                solutionDTO = printSolution.FindBySolutionTypeID(typeId);
            }
            //获取不到方案对象时 ，关闭当前页
            if (solutionDTO == null)
            {
                // Ending the response keeps the later steps, which read solutionDTO without a null
                // check, from running.
                this.Response.End();
                return;
            }
        }

        protected override void InitCulture()
        {
        }

        protected override void InitControl()
        {
            // IDs are upper-cased before comparing. An ID that matches neither branch initialises
            // neither control, but the loaded script below is still written.
            if (solutionDTO.PrintSolutionType.Id.ToUpper().Equals("1567"))
            {
                InitReportPrint();
            }
                //单据类型
            else if(solutionDTO.PrintSolutionType.Id.ToUpper().Equals("1566"))
            {
                InitVoucherPrint();
            }
            //告诉前台控件已经加载完成
            this.divScript.InnerHtml = "<script>parent.IsSearchControlLoaded=true;parent.SetButtonEnabled(true);</script>";
        }

        /// <summary>
        /// 初始化报表类型
        /// </summary>
        private void InitReportPrint()
        {
            // Loads the saved search plan referenced by the solution's query solution ID into the
            // report plan control.
            SearchPlanInfo planInfo = this.plService.GetSearchPlanInfoByID(solutionDTO.IdQuerySolution.ToString());
            this.reportQueryPlan.SearchPlanControl.SearchPlan = planInfo;

            this.reportQueryPlan.GroupSumItemControl.ReportType = "2";
            this.reportQueryPlan.GroupSumItemControl.IsShowSum = false;

            // Hides the filter, plan manager and option parts, leaving only the plan conditions
            // for the user to fill in.
            this.reportQueryPlan.ReportFilterItemControl.Visible = false;
            this.reportQueryPlan.SearchPlanManager.Visible = false;
            this.reportQueryPlan.ReportOptionControl.Visible = false;

            // Exactly one of the two search controls is left visible.
            this.reportQueryPlan.Visible = true;
            this.voucherQueryPlan.Visible = false;
        }

        /// <summary>
        /// 初始化单据类型
        /// </summary>
        private void InitVoucherPrint()
        {
            SearchPlanInfo planInfo = this.plService.GetSearchPlanInfoByID(solutionDTO.IdQuerySolution.ToString());
            this.voucherQueryPlan.SearchPlan = planInfo;

            this.reportQueryPlan.Visible = false;
            this.voucherQueryPlan.Visible = true;
        }

        protected override void InitFunction()
        {
        }

        protected override void SetState()
        {
        }

        protected override void InitView(TongPage view)
        {
        }

        protected override void ImportJsFile()
        {
            // Base scripts are added first, then the page script and the report resource script.
            base.ImportJsFile();

            //导入Js文件
            this.AddJsFile("SM/PrintCenter/js/PrintCenterDetail.js");
            this.AddJsFile("js/ResourceJs/Report.zh-CN.js");
        }

        protected virtual void btnReadySqlWhere_Click(object sender, System.EventArgs e)
        {
            try
            {
                //系统SQL
                string sysSql = string.Empty;

                //报表类型
                if (solutionDTO.PrintSolutionType.Id.ToUpper().Equals("1567"))
                {
                    // The clause comes from whichever control InitControl made visible, chosen by
                    // the same type ID test.
                    sysSql = this.reportQueryPlan.SearchPlanControl.SearchPlanSQLWhere;
                }
                    //单据类型
                else if (solutionDTO.PrintSolutionType.Id.ToUpper().Equals("1566"))
                {
                    sysSql = this.voucherQueryPlan.SearchPlanSQLWhere;
                }

                
                //默认查询SQL语句有无更改
                if (this.Session[userInfo.UserID + "_PrintSolutionSearchSql"] != null)
                {
                    // Worked case: if the stored clause is "a=1" and the new one is "a=1", the
                    // flag becomes false; if the new one is "a=2", it becomes true.
                    if (!this.Session[userInfo.UserID + "_PrintSolutionSearchSql"].ToString().Equals(sysSql))
                    {
                        this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] = true;

                    }
                    else
                    {
                        this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] = false;
                    }
                }
                else
                {
                    // With no stored clause yet in this session, the first request always counts
                    // as changed.
                    this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] = true;
                }


                //存入session
                this.Session[userInfo.UserID + "_PrintSolutionSearchSql"] = sysSql;

                string getTxtParas = this.txtParas.Text;

                if (this.divScript != null)
                {
                    // JavaScriptStringEncode escapes quotes and control characters, so both values
                    // stay inside the double-quoted script string arguments.
                    this.divScript.InnerHtml = "<script>parent.HandlerSqlWhere(\"" + HttpUtility.JavaScriptStringEncode(sysSql) + "\",\"" + HttpUtility.JavaScriptStringEncode(getTxtParas) + "\");</script>";
                }
            }

            catch (Exception ex)
            {
                // Failures are written to the operation log as an error entry whose detail is the
                // stack trace, and then rethrown.
                ServiceFactory.getService<IOperationLogService>()
              .AddLog(
              BringType.BRINGTYPE_OPERATION,
              "GL",
              "GL9201",
              "报表打印预览",
              Status.STATUS_ERROR,
              string.Empty,
              ex.StackTrace);

                throw ex;
            }
        }
    }
}
