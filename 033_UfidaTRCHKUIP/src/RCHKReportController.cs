/*
 * Web API endpoints for the funds and risk reports: chart data, settings, theme, data pool refresh
 * and the Ylfx analysis actions. Every call first passes SessionAuthorizeAttribute, which rejects
 * users who are not logged in or no longer online. The chart and settings endpoints call
 * IRCHKReportService directly. The Ylfx endpoints go through ActionFacede and return an ApiReturn
 * whose errors travel in its message instead of being thrown. Before reading data, GetChartData
 * also records a usage statistic and the user's search.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Rest;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.Interface;

namespace Ufida.T.RCHK.UIP
{
    /// <summary>
    /// 资金与风险 报表 
    /// </summary>
    [SessionAuthorize]
    public class RCHKReportController : TApiControllerBase
    {
        /// <summary>
        /// Flag for the one-time save of the default search in GetChartData; it lives only as long
        /// as this controller instance.
        /// </summary>
        private bool defaultSearchUnsaved = true;

        #region report

        /// <summary>
        /// 获取报表数据 暂时固化的
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        [TApiMethod]
        [ActionName("GetMainData")]
        public Root GetMainData(string reportName ,string beginTime,string endTime)
        {
            // Ignores its parameters and returns an empty Root.
            return new Root();
        }

        /// <summary>
        /// 单指标订制查询刷新
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="range"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        [TApiMethod]
        [ActionName("GetChartData")]
        public Root GetChartData(string name, int type, string range, string selector)
        {
            // Usage is recorded before any data is read, so it is counted even if the later calls
            // fail.
            RecordActionByReport(name);

            IRCHKReportService irpt = ServiceFactory.getService<IRCHKReportService>();
            string user = BusinessContext.Current.UserInfo.UserID;
            //用来保存指标类型
            var thisReport = irpt.GetReportByCode(name);
            // The text "undefined" is treated the same as no selector at all.
            if (!string.IsNullOrEmpty(selector) && selector != "undefined" )
            {
                #region 记录用户搜索过的历史记录,由于将保存历史记录放在报表初始化时 16/12/02
                // A literal "null" selector is saved as the acc_SAAmount item; any other selector
                // is saved as given.
                String key = selector == "null" ? "acc_SAAmount" : selector;
                // Explicit picks are saved with 1 in this argument position, and the default
                // search below is saved with 0.
                irpt.SaveSearchItem(type, string.Empty, key, user, 1, thisReport.IdParent);
                #endregion
            }
            //保存第一次启动后的搜索
            else if (defaultSearchUnsaved)
            {
                // defaultSearchUnsaved is always true here, so every call without a selector saves the default
                // search.
                irpt.SaveSearchItem(type, range, selector, user, 0, thisReport.IdParent);
                defaultSearchUnsaved = false;
            }

            // The chart is read with the original selector, not the substituted key, so "null"
            // reaches GetChartData as given.
            return irpt.GetChartData(name, type, range, selector, string.Empty, string.Empty, string.Empty);
        }

        [TApiMethod]
        [ActionName("GetChartDataList")]
        public List<Root> GetChartDataList(List<string> nameList, int type, string range, string selector)
        {
            List<Root> result = new List<Root>();
            IRCHKReportService irpt = ServiceFactory.getService<IRCHKReportService>();
            // Unlike GetChartData, the list version records no usage and saves no search; a null
            // nameList throws.
            foreach (string name in nameList)
            {
                Root root = irpt.GetChartData(name, type, range, selector, string.Empty, string.Empty, string.Empty);
                result.Add(root);
            }
            return result;
        }

        [HttpPost]
        public bool SaveSettings([FromBody]string data)
        {
            DimensionsItem dimItem = new DimensionsItem();
            WarningvalueItem warnValueItem = new WarningvalueItem();

            var jsonSer = new System.Web.Script.Serialization.JavaScriptSerializer();

            IRCHKReportService irpt = ServiceFactory.getService<IRCHKReportService>();

            //2016/06/08 将快照转换为dto  注意200次问题
            RequestDto rdt = jsonSer.Deserialize<RequestDto>(data);
            string jsonstr = rdt.settings;
            // The body is decoded twice: the outer JSON gives a RequestDto, and its settings field
            // is itself a JSON list of Set.
            List<Set> sDTOList = (List<Set>)RestSerializerFactory.GetDefaultRestSerializer().DeSerialize(jsonstr, typeof(List<Set>));

            // Both parse steps run outside the try, so bad input raises an exception instead of
            // returning false.
            bool status = true;
            try
            {
                irpt.SaveSettings(sDTOList);
            }
            catch (Exception ex)
            {
                // A failed save is reported only as false, and the exception detail is dropped.
                status = false;

            }
            return status;
         
        }

        /// <summary>
        /// 前端明细设置的读取
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [TApiMethod]
        [ActionName("GetDetailSettings")]
        public List<Set> GetDetailSettings(string name)
        {
            IRCHKReportService irpt = ServiceFactory.getService<IRCHKReportService>();
            List<Set> result = irpt.GetDetailSettings(name,"PC",1,int.MaxValue);
            return result;
        }

        /// <summary>
        /// 前端指标设置的读取
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        [TApiMethod]
        [ActionName("GetSettings")]
        public Dictionary<string, object> GetSettings(string reportName = "FundAnalysis")
        {
            var reportService = ServiceFactory.getService<IRCHKReportService>();
            // The last view time is updated before the read, so the read counts as a view even if
            // GetSettings then fails.
            reportService.UpdateLastViewTime();
            return reportService.GetSettings(reportName, "PC", 1, int.MaxValue);
        }

        [TApiMethod]
        [ActionName("Refresh")]
        public bool Refresh()
        {
            var run = ServiceFactory.getService<IRCHKRun>();
            // Returns whatever the data pool run reports; the Ylfx load actions run the same pool
            // when a refresh is asked for.
            return run.RCHKRunDataPool();
        }

        [HttpPost]
        public bool SaveTheme([FromBody]string data)
        {
            //2016/06/08 将快照转换为dto  注意200次问题
            IRCHKReportService irpt = ServiceFactory.getService<IRCHKReportService>();
            var jsonSer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Same outer decoding as SaveSettings, but only theme and ReportName are used, and the
            // theme is saved for the current user.
            RequestDto rdt = jsonSer.Deserialize<RequestDto>(data);
            String theme = rdt.theme;
            string user = BusinessContext.Current.UserInfo.UserID;
            bool status = true;
            try
            {
                irpt.SaveTheme(theme, user,rdt.ReportName);
            }
            catch (Exception ex)
            {
                status = false;
            }
            return status;
        }


        #region 辅助方法

        /// <summary>
        /// Maps a report name to a usage-statistic function id and records it for the current user
        /// and account; names outside the list keep an empty id, and nothing is recorded for them.
        /// </summary>
        private void RecordActionByReport(string name)
        {
            String funcID = String.Empty;
            switch (name)
            {
                //多产品结余比
                case "MultidimensionalRatio":
                    funcID = "00580059900101";
                    break;
                //垫资比
                case "AccountBalance":
                    funcID = "00580059900102";
                    break;
                //资金流入分析
                case "FundInFlow":
                    funcID = "00580059900103";
                    break;
                //资金流出分析
                case "FundOutFlow":
                    funcID = "00580059900104";
                    break;
                //短期资金主要来源趋势图
                case "STFundMain":
                    funcID = "00580059900105";
                    break;
                //应收账款
                case "ReceiveAccountSum":
                    funcID = "00580059900106";
                    break;
                //应付账款
                case "PaymentAccountSum":
                    funcID = "00580059900107";
                    break;

                default:
                    break;
            }
            // The user name and account are read even when no id was found.
            string userName = BusinessContext.Current.UserInfo.UserName;
            string accNum = BusinessContext.Current.UserInfo.AccountNum;

            IStatistic service = ServiceFactory.getService<IStatistic>();
            if (!String.IsNullOrEmpty(funcID))
            {
                //调用底层
                service.RecordAction(funcID, userName, accNum);
            }
        }


 
        #endregion

        #endregion

        #region Ylfx //资金与风险 分析


        [TApiMethod]
        public ApiReturn YlfxLoadData([FromBody]YlfxRequestContext paras)
        {
            // Errors inside the action come back inside the ApiReturn, not as HTTP failures.
            return new ActionFacede().LoadData(paras);
        }

        [TApiMethod]
        [ActionName("YlfxGetSetting")]
        public ApiReturn YlfxGetSetting([FromBody]YlfxRequestContext paras)
        {
            // As in GetSettings, the view time is updated before the settings are read.
            var reportService = ServiceFactory.getService<IRCHKReportService>();
            reportService.UpdateLastViewTime();
            return new ActionFacede().GetSetting(paras);
        }

        [TApiMethod]
        [ActionName("YlfxSaveZlSetting")]
        public ApiReturn YlfxSaveZlSetting([FromBody]YlfxRequestContext paras)
        {
            return new ActionFacede().SaveSetting(paras);
        }

        [TApiMethod]
        [ActionName("ReportAssociate")]
        public ApiReturn ReportAssociate([FromBody]YlfxRequestContext paras)
        {
            // For report names other than ywyfx, the facade has no action to run.
            return new ActionFacede().ReportAssociate(paras);
        }



        #endregion

        #region share //共享接口

        [HttpGet]
        public UserInfo GetUserInfo()
        {
            // Returns the current user's context info as it is.
            return BusinessContext.Current.UserInfo;
        }

        #endregion
    }

    /// <summary>
    /// 会话校验
    /// </summary>
    public class SessionAuthorizeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// 授权操作
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            //会话校验
            SM.Login.UIP.LoginManager manager = new SM.Login.UIP.LoginManager();
            // Both the platform login flag and the login manager's online check must pass; if
            // either fails, SessionException is thrown and no controller action runs.
            if (!TPContext.Current.User.IsLogin ||!manager.CheckUserOnline())
            {
                throw new SessionException();
            }
        }
    }
}
