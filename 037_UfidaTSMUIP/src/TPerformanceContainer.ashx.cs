/*
 * Holds three Ajax-registered page controllers. DefragmentationControler analyses index
 * fragmentation for an account dataset, renders the result as an HTML table, and later rebuilds
 * the analysed indexes. It passes the list of indexes from Analyse to Defragmentation through the
 * "DefragmentInfo" field on the current UserInfo. It reports the outcome through a session key
 * that GetResult reads once. TConfigrationControler records a hardware-configuration request
 * through a service and fills a resource template with the entered values. TPerformanceContainer
 * exposes trace endpoints under the "Performance" namespace.
 */
using System;
using System.Collections.Generic;
using Lanmeria.EAP.TSystem.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Upgrade.Interface.UpgradeRecord;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.RedisTool.Interface;

namespace Ufida.T.SM.UIP
{
	/// <summary>
	/// Order of calls: Analyse stores the index list on the user, and Defragmentation reads it.
	/// Calling Defragmentation without a prior non-empty analysis makes no service call and returns
	/// false.
	/// </summary>
	[AjaxPro.AjaxNamespace("Defragmentation")]
	public class DefragmentationControler : Ufida.T.SM.UIP.Base.AccountBase
	{

		/// <summary>
		/// 注册
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(DefragmentationControler));
		}

		/// <summary>
		/// 设置dbname
		/// </summary>
		/// <param name="dsName"></param>
		private void SetCurrentDbInfo(string dsName)
		{
			// Both the account context and the user's DataSource are switched, so the services
			// resolved next work against the dsName dataset.
			this.account.SetContext(dsName);
			//更改容器
			var user = TPContext.Current.User as UserInfo;
			if (user != null)
				user.DataSource = dsName;
		}

		/// <summary>
		/// 分析数据碎片
		/// </summary>
		/// <param name="dsName">账套名</param>
		/// <returns>碎片情况Html</returns>
		[AjaxPro.AjaxMethod]
		public string Analyse(string dsName)
		{
			System.Data.DataTable table = null;
			DTOInfo[] infos = null;
			try
			{
				this.SetCurrentDbInfo(dsName);
				// Both reads happen while the context points at dsName.
				table = ServiceFactory.getService<IManagement>().GetIndexFragmentation(dsName);
				infos = ServiceFactory.getService<IDTODictService>().getDtos();
			}
			finally
			{
				// The finally block restores "CALVERIXSystem" even when a read throws, so the user
				// is not left pointed at the account dataset.
				this.SetCurrentDbInfo("CALVERIXSystem");
			}
			// Rendering runs after the context is restored. StructTable also writes the analysed
			// index list to the user's "DefragmentInfo" field.
			return this.StructTable(table, infos);
		}

		/// <summary>
		/// 获取是否整理成功
		/// </summary>
		[AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
		public string GetResult()
		{
			// Returns an empty string when no result is pending. Otherwise it returns the stored
			// bool as text and clears it, so each outcome is read once. Example: after a
			// successful run, the first call gives "True" and the next gives "".
			string result = string.Empty;
			if (TPContext.Current.Session["DATA_Defragmentation_Result"] != null)
			{
				result = Convert.ToString(TPContext.Current.Session["DATA_Defragmentation_Result"]);
				TPContext.Current.Session["DATA_Defragmentation_Result"] = null;
			}
			return result;
		}

		/// <summary>
		/// 开始碎片整理
		/// </summary>
		/// <param name="dsName">账套名</param>
		[AjaxPro.AjaxMethod]
		public bool Defragmentation(string dsName)
		{
			var bSucess = false;
			try
			{
				this.SetCurrentDbInfo(dsName);
				var user = TPContext.Current.User as UserInfo;
				var result = new List<DefragItem>();
				// Uses the list stored by the last Analyse call. If the list is missing, or the
				// field holds something other than a List<DefragItem>, no rebuild is attempted.
				if (user != null && user.GetFieldValue("DefragmentInfo") != null)
					result = user.GetFieldValue("DefragmentInfo") as List<DefragItem>;
				if (result != null && result.Count > 0)
					bSucess = ServiceFactory.getService<IManagement>().IndexFragmentation(dsName, result);
			}
			finally
			{
				this.SetCurrentDbInfo("CALVERIXSystem");
				// The outcome is written in the finally block, so a run that throws still records
				// False for GetResult before the exception propagates.
				TPContext.Current.Session["DATA_Defragmentation_Result"] = bSucess;
			}
			return bSucess;
		}

		/// <summary>
		/// 格式化
		/// </summary>
		/// <param name="table"></param>
		/// <param name="infos"></param>
		/// <returns></returns>
		private string StructTable(System.Data.DataTable table, DTOInfo[] infos)
		{
			// Collects one table/index pair per row. When rows exist, this list replaces the
			// user's "DefragmentInfo".
			var result = new List<DefragItem>();
			var sb = new System.Text.StringBuilder();
			string header = "<table class=\"TableClass\">"
							+ "<tr>"
							+ "<td class=\"style1\">数据项</td> "
							+ "<td class=\"style2\">数据量</td>"
							+ "<td class=\"style3\">索引类型</td>"
							+ "<td class=\"style4\">页填充数(%)</td>"
							+ "<td class=\"style5\">碎片(%)</td>"
							+ "<td class=\"style6\">页数</td>"
							+ "</tr>";
			string item = "<tr>" +
									"<td class=\"style1\" >$datatype$</td>" +
									"<td class=\"style2\">$datacount$</td>" +
									"<td class=\"style3\">$indexstype$</td>" +
									"<td class=\"style4\" >$pagefill$</td>" +
									"<td class=\"style5\" >$fragment$</td>" +
									"<td class=\"style6\" >$pages$</td>" +
									"</tr>";
			string itemTemp = string.Empty;
			// A null or empty table renders only the no-fragmentation message, and any list stored
			// by an earlier analysis is left as it is.
			if (table != null && table.Rows.Count > 0)
			{
				sb.Append(header);
				var entity = new DefragItem();
				foreach (System.Data.DataRow row in table.Rows)
				{
					entity = new DefragItem();
					entity.Table = row["tablename"].ToString();
					entity.IndexName = row["indexname"].ToString();
					// Each placeholder in the row template appears once, so the six Replace calls
					// fill distinct cells.
					itemTemp = item.Replace("$datacount$", row["rowcount"].ToString());
					itemTemp = itemTemp.Replace("$datatype$", this.GetObjectName(infos, row["tablename"].ToString()));
					itemTemp = itemTemp.Replace("$indexstype$", row["indextype"].ToString());
					// Density and fragmentation are shown with two decimals. For example, 37.5
					// becomes "37.50".
					itemTemp = itemTemp.Replace("$pagefill$", Convert.ToDouble(row["indexdensity"]).ToString("F2"));
					itemTemp = itemTemp.Replace("$fragment$", Convert.ToDouble(row["indexfragmentation"]).ToString("F2"));
					itemTemp = itemTemp.Replace("$pages$", row["pages"].ToString());
					sb.Append(itemTemp);
					result.Add(entity);
				}
				var user = TPContext.Current.User as UserInfo;
				// Only table and index names are kept; Defragmentation passes this list to the
				// rebuild service.
				user.SetFieldValue("DefragmentInfo", result);
				// The hidden divCount element carries the row count alongside the rendered table.
				sb.Append("</table>" +
						"<div id=\"divCount\" style=\"display: none\">" + table.Rows.Count.ToString() + "</div>");
			}
			else
				sb.Append("无碎片需要整理!");
			return sb.ToString();
		}

		/// <summary>
		/// 获取表对应的数据项名字
		/// </summary>
		/// <param name="infos">描述</param>
		/// <param name="tableName">表名</param>
		/// <returns>数据项名字</returns>
		private string GetObjectName(DTOInfo[] infos, string tableName)
		{
			// Matches table names ignoring case and returns the DTO title lower-cased with every
			// "dto" removed. For example, title "SaleDeliveryDTO" gives "saledelivery". Unmatched
			// tables show their raw table name.
			foreach (DTOInfo info in infos)
				if (string.Compare(info.TableName, tableName, StringComparison.OrdinalIgnoreCase) == 0)
					return info.Title.ToLower().Replace("dto", string.Empty);
			return tableName;
		}
		/// <summary>
		///  清空临时表
		/// </summary>
		/// <returns>成功或失败</returns>
		[AjaxPro.AjaxMethod]
		public string ClearTable()
		{
			string result = string.Empty;
			var itracesrv = ServiceFactory.getService<ITraceService>();
			try
			{
				// The client gets the service's result as text on success, or the exception
				// message on failure, and must tell the two apart by content.
				result = itracesrv.ClearTempTable().ToString();
			}
			catch (Exception ex)
			{
				result = ex.Message;
			}
			return result;
		}

		private IAccountClear clearService = ServiceFactory.getService<IAccountClear>();

		/// <summary>
		/// SetCurrentDbInfo uses this account service to switch the dataset context.
		/// </summary>
		private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount account = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
	}

	[AjaxPro.AjaxNamespace("TConfig")]
	public class TConfigrationControler : Ufida.T.SM.UIP.Base.AccountBase
	{

		/// <summary>
		/// 注册
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(TConfigrationControler));
		}



		/// <summary>
		/// 生成描述
		/// </summary>
		/// <param name="onlineUser">同时在线用户数</param>
		/// <param name="onlineInternetUser">同时在线互联网用户</param>
		/// <param name="perDayVoucherLevel">单据量级别</param>
		/// <param name="perDayVoucherStr">每日单据数</param>
		/// <returns>描述</returns>
		[AjaxPro.AjaxMethod]
		public string Calculate(int onlineUser, int onlineInternetUser, int perDayVoucherLevel, string perDayVoucherStr)
		{
			var user = TPContext.Current.User as UserInfo;
			if (!user.IsLogin)
				throw new SessionException();
			ITHdConfig service = ServiceFactory.getService<ITHdConfig>();
			// Two tables are built from the same inputs. configInfos, with service-side key names
			// and the voucher level, goes to CreateConfigInfo. varsHs, with the voucher-count
			// text, is used only for template substitution.
			System.Collections.Hashtable configInfos = System.Collections.Specialized.CollectionsUtil.CreateCaseInsensitiveHashtable();
			configInfos.Add("onlineUserNum", onlineUser);
			configInfos.Add("onlineInternetUserNum", onlineInternetUser);
			configInfos.Add("voucherNumPerDayLevel", perDayVoucherLevel);
			System.Collections.Hashtable varsHs = System.Collections.Specialized.CollectionsUtil.CreateCaseInsensitiveHashtable();
			varsHs.Add("onlineUser", onlineUser);
			varsHs.Add("internetOnlineUser", onlineInternetUser);
			varsHs.Add("voucherNumPerDay", perDayVoucherStr);
			service.CreateConfigInfo(configInfos, varsHs);
			// The description is rendered only after CreateConfigInfo returns, so a service
			// failure stops before any text is produced.
			var template = ResourceHelper.GetResourceValue("SM", "Tool_ConfigSet");
			return CreateContent(template, varsHs);
		}
		public string CreateContent(string template, System.Collections.Hashtable varsHs)
		{
			// Each "@key" in the template is replaced by its value as text. Example: "Users:
			// @onlineUser" with onlineUser = 20 gives "Users: 20". Replace is case-sensitive, so
			// the template must use the keys' exact casing even though the table itself is
			// case-insensitive.
			string[] vars = new string[varsHs.Count];
			varsHs.Keys.CopyTo(vars, 0);
			foreach (string v in vars)
			{
				string tmp = "@" + v;
				string value = Convert.ToString(varsHs[v]);
				if (value == null)
					value = string.Empty;
				template = template.Replace(tmp, value);
			}
			return template;
		}
	}

	[AjaxPro.AjaxNamespace("Performance")]
	public class TPerformanceContainer : Ufida.T.SM.UIP.Base.AccountBase
	{
		private SM.Interface.ITraceService traceSrv = ServiceFactory.getService<SM.Interface.ITraceService>();

		protected override void OnLoad(EventArgs e)
		{
		}

		/// <summary>
		/// 开始抓取跟踪
		/// </summary>
		/// <param name="interval">长时间运行间隔时间</param>
		/// <returns></returns>
		[AjaxPro.AjaxMethod]
		public bool StartTrace(int interval, string dbName)
		{
			return false;
		}

		/// <summary>
		/// 获取 当前的上下文
		/// </summary>
		/// <returns>上下文</returns>
		[AjaxPro.AjaxMethod]
		public DTO.TraceContext GetTraceContext(int interval,string dbName)
		{
			return new DTO.TraceContext();
		}

		/// <summary>
		/// 停止抓取操作
		/// </summary>
		/// <returns></returns>
		[AjaxPro.AjaxMethod]
		public bool StopTrace(string dbName)
		{
			return false;
		}

		/// <summary>
		/// 生成报表
		/// </summary>
		/// <returns>报表文件</returns>
		[AjaxPro.AjaxMethod]
		public string GetTraceReport(string dbName)
		{
			return string.Empty;
		}

		/// <summary>
		/// 下载报表
		/// </summary>
		/// <returns>报表文件</returns>
		[AjaxPro.AjaxMethod]
		public string GetDownLoadFile(string dbName)
		{
			return string.Empty;
		}


	}
}
