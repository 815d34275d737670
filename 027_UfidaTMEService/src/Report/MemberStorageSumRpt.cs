/*
 * Builds the SQL for a member stored-value summary report on top of the sum-report template.
 * GetReportSql goes through the selected business-type codes. For each code it swaps
 * sqlContext.SpecialFields for that type's column expressions, then calls GetUninSql, which asks
 * the report SQL interpreter for select, join, where and group pieces and appends them as one
 * UNION ALL branch. The outer query regroups that union by the user's group columns (GroupSql) and
 * aggregates the visible numeric columns (GetSumFields). InitColumn decides which amount columns
 * may show, and ExecuteAssociate builds the detail-id SQL for drill-through to detail reports.
 * sqlContext, allGroupSql and bussinessTypesText are shared mutable state set during these calls.
 */
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base;
using System.Web;
using System.Text.RegularExpressions;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.ME.Service.Report
{
	/// <summary>
	/// 会员储值汇总表
	/// </summary>
	public class MemberStorageSumRpt : SumReportTemplateBase, IReportAssociate
	{
		/// <summary>
		/// Key passed to ReportSqlBuilder for both the data-permission mapping and the left-join
		/// mapping of every union section.
		/// </summary>
		private string reportName = "ME_MemberStorageSumRpt";
		/// <summary>
		/// Set only while still empty, so it keeps the GROUP BY of the first union branch built,
		/// with that branch's BusinessType literal replaced by the column name.
		/// </summary>
		private string allGroupSql = string.Empty;//分组语句
		/// <summary>
		/// Display text of the selected business types with single quotes doubled, so it can sit
		/// inside the quoted CurBusinessType literal. It is set in GetReportSql before any
		/// special-field builder reads it.
		/// </summary>
		private string bussinessTypesText = string.Empty;
		/// <summary>
		/// Maps marketing-organ search fields to the names GetSearchWhereSQL expects when it builds
		/// the filter on Voucher.idmarketingorgan.
		/// </summary>
		private Dictionary<MarketingOrganSearchFields, string> dictionary = new Dictionary<MarketingOrganSearchFields, string>() 
		{	
			{MarketingOrganSearchFields.ID,"MarketingOrgan.ID"},
			{MarketingOrganSearchFields.ContainChild,"ContainChild"},
			{MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
		};
		/// <summary>
		/// Services are resolved once per report instance; reportService and searchService are used
		/// only by InitColumn.
		/// </summary>
		IReportService reportService = ServiceFactory.getService<IReportService>();//注册报表相关的服务
		ISearchService searchService = ServiceFactory.getService<ISearchService>();

		/// <summary>
		/// 获取Sql, 为ReportSqlInterpreter提供sql
		/// </summary>
		/// <param name="sqlResult">Sql结果</param>
		/// <returns>报表执行Sql</returns>
		protected override string GetReportSql(ReportSqlResult sqlResult)
		{
			// BeginValue holds the selected codes and is tested with Contains, so a value such as
			// "0001,0004" builds two union branches.
			string bussinessTypes = sqlContext.SearchPlanItems["BussinessType"].BeginValue;//业务类型
			// BeginText can be null; it falls back to an empty string before the quotes are
			// doubled.
			bussinessTypesText = (sqlContext.SearchPlanItems["BussinessType"].BeginText ?? string.Empty).Replace("'", "''");//转预览时的业务类型取中文值
			//如果用户未选择任何业务类型就默认查询全部(设为最大的一组查询管理的业务类型)
			if (string.IsNullOrEmpty(bussinessTypes))
			{
				// When nothing is selected, all seven codes handled below are used.
				bussinessTypes = "0001,0002,0003,0004,0005,0006,0007";
			}

			// Collects the union branches; GetUninSql puts " union all " before every branch after
			// the first.
			StringBuilder resultSql = new StringBuilder();
			// The permission mapping is set once here and shared by all branches except 0005,
			// which replaces it.
			sqlContext.DataAuthFieldMapping = ReportSqlBuilder.GetDataAuthMapping(this.reportName);

			//非储值消费
			if (bussinessTypes.Contains("0001"))
			{
				// SpecialFields must be replaced before each GetUninSql call. The interpreter
				// reads it to build the select list, and GetUninSql reads its BusinessType entry
				// to strip that literal from the branch GROUP BY.
				sqlContext.SpecialFields = GetCashStorageSpecialFields();
				GetUninSql(resultSql, 1, "0001");
			}

			if (bussinessTypes.Contains("0002"))
			{
				sqlContext.SpecialFields = GetPresentAmountSpecialFields();
				GetUninSql(resultSql, 1, "0002");
			}

			if (bussinessTypes.Contains("0003"))
			{
				sqlContext.SpecialFields = GetIntegralForStorageSpecialFields();
				GetUninSql(resultSql, 2, "0003");
			}

			if (bussinessTypes.Contains("0004"))
			{
				sqlContext.SpecialFields = GetStorageConsumSpecialFields();
				GetUninSql(resultSql, 4, "0004");
			}

			if (bussinessTypes.Contains("0006"))
			{
				sqlContext.SpecialFields = GetGiveChangeForStorageConsumSpecialFields();
				GetUninSql(resultSql, 16, "0006");
			}

			if (bussinessTypes.Contains("0007"))
			{
				sqlContext.SpecialFields = GetReFoundForStorageSpecialFields();
				GetUninSql(resultSql, 4, "0007");
			}

			// The 0005 branch is handled last because it swaps in a member-based permission
			// mapping and nothing restores it for later branches.
			if (bussinessTypes.Contains("0005"))
			{
				//初始化注销的查询
				InitLogoutBalanceSqlContext(false);
				sqlContext.SpecialFields = GetLogoutBalanceAmountSpecialFields();
				//会员储值是取自店铺权限,需要重新定义
				sqlContext.DataAuthFieldMapping.Clear();
				sqlContext.DataAuthFieldMapping = GetDataAuthFieldMappingForLogout();
				GetUninSql(resultSql, 8, "0005");
				//还原查询
				InitLogoutBalanceSqlContext(true);
			}
			
			// 加上分组条件中储值退回的语句
			string groupSql = GroupSql();
			// Example: groupSql "Member_id,Member_name" and one summed column give " select
			// Member_id,Member_name,sum(storageamount) storageamount from (...) temp where 1=1 ".
			string newSql = " select " + groupSql + "," + GetSumFields(resultSql.ToString())
				//1差异过滤
				+ " from (" + resultSql.ToString() + ") temp where 1=1 ";
			// Each nonzero filter is added only when its column name appears in the union text;
			// the check is a case-sensitive substring test.
			if (resultSql.ToString().Contains("storageamount"))
			{
				newSql += " and storageamount<>0 ";
			}
			if (resultSql.ToString().Contains("StorageConsumAmount"))
			{
				newSql += " or StorageConsumAmount<>0 ";
			}
			if (resultSql.ToString().Contains("Member_logoutbalancestorage"))
			{
				// The comparison is made against the code wrapped in single quotes.
				if (bussinessTypes=="'0005'")
				{
					newSql += " and Member_logoutbalancestorage<>0";
				}
				else
				{
					newSql += " or Member_logoutbalancestorage<>0";
				}
			}
			// The outer grouping merges rows that the union branches produced separately for the
			// same group values.
			newSql += " group by " + groupSql;//过滤数据中有<>0的不做分组导致重复数据产生
			return newSql;
		}
		/// <summary>
		/// 初始化注销查询条件
		/// </summary>
		private void InitLogoutBalanceSqlContext(bool value)
		{
			// The cast assumes SearchPlanItems is a List<SearchPlanItem>. Every item whose field
			// name starts with "Voucher_Store." gets CanSQL set to value.
			foreach (SearchPlanItem item in (List<SearchPlanItem>)sqlContext.SearchPlanItems)
			{
				if (item.SearchItem.FieldName.StartsWith("Voucher_Store."))
				{
					item.SearchItem.CtrlInfo.CanSQL = value;
				}
			}
		}
		/// <summary>
		/// 获取求和字段语句
		/// </summary>
		/// <returns></returns>
		private string GetSumFields(string resultSql)
		{
			// Builds the aggregate part of the outer select from the visible columns; resultSql is
			// the union text, used only to check which aliases exist.
			StringBuilder resultSql2 = new StringBuilder();
			foreach (ReportTableColumnInfo reportTableColumn in sqlContext.VisibleColumnsInfoList)
			{
				// Columns whose lower-cased name contains "userexpress" are never aggregated here.
				if (reportTableColumn.FieldName.ToLower().IndexOf("userexpress") != -1)
				{
					continue;//自定义字段过滤
				}
				// 如果有子列可以分组和求和，就把它的父列在表层SQL上加上合计函数，调到子表里
				// 用来处理多排序方案，调换子列和父列过程中SQL的合计
				if (reportTableColumn.Childs.Count != 0)
				{
					// For a parent column only its children are considered: numeric (DataType 1)
					// children get sum, max or min according to CanSum.
					foreach (ReportTableColumnInfo item in reportTableColumn.Childs)
					{
						if (item.DataType == 1 && item.CanSum == AggregateType.Summation)
						{
							// A column is aggregated only if the union text contains "as
							// <FieldName>", so the outer query never names a column the inner
							// selects do not produce.
							if (resultSql.Contains("as " + item.FieldName)) // 如果主表的查询Sql要不含列名则不做组合计
							{
								resultSql2.Append("sum(" + item.FieldName + ") " + item.FieldName + ",");
							}
						}
						else if (item.DataType == 1 && item.CanSum == AggregateType.Max)
						{
							if (resultSql.Contains("as " + item.FieldName)) // 如果主表的查询Sql要不含列名则不做组合计
							{
								resultSql2.Append("max(" + item.FieldName + ") " + item.FieldName + ",");
							}
						}
						else if (item.DataType == 1 && item.CanSum == AggregateType.Min)
						{
							if (resultSql.Contains("as " + item.FieldName)) // 如果主表的查询Sql要不含列名则不做组合计
							{
								resultSql2.Append("min(" + item.FieldName + ") " + item.FieldName + ",");
							}
						}
					}
					// The parent column itself is never aggregated.
					continue;
				}
				// Top-level numeric columns are handled for Summation and Max only.
				if (reportTableColumn.DataType == 1 && reportTableColumn.CanSum == AggregateType.Summation)
				{
					if (resultSql.Contains("as " + reportTableColumn.FieldName)) // 如果主表的查询Sql要不含列名则不做组合计
					{
						resultSql2.Append("sum(" + reportTableColumn.FieldName + ") " + reportTableColumn.FieldName + ",");
					}
				}
				else if (reportTableColumn.DataType == 1 && reportTableColumn.CanSum == AggregateType.Max)
				{
					if (resultSql.Contains("as " + reportTableColumn.FieldName)) // 如果主表的查询Sql要不含列名则不做组合计
					{
						resultSql2.Append("max(" + reportTableColumn.FieldName + ") " + reportTableColumn.FieldName + ",");
					}
				}
			}

			// Removes the trailing comma. The result is empty when no column qualifies.
			return resultSql2.ToString().Trim(',');
		}
		/// <summary>
		/// 获得业务Sql
		/// </summary>
		/// <param name="resultSql">结果Sql</param>
		private void GetUninSql(StringBuilder resultSql, int unionSection, string bussinessTypes)
		{
			// The first branch is detected by the builder still being empty.
			if (!string.IsNullOrEmpty(resultSql.ToString()))
			{
				resultSql.AppendLine(" union all ");//存在一个union优化:以后多加一个语句就多加这个union
			}
			// Marketing-organ filter built from the search plan against Voucher.idmarketingorgan;
			// section 2 does not append it.
			string marketingSearch = ReportSqlBuilder.GetSearchWhereSQL(dictionary, sqlContext.SearchPlanInfo, "Voucher.idmarketingorgan");
			// The section number (1, 2, 4, 8 or 16) selects which left-join mapping the
			// interpreter uses for this branch.
			sqlContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(reportName, unionSection);
			// The interpreter works from the current sqlContext, including the SpecialFields just
			// set by the caller.
			ReportSqlResult reportSqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
			// Section 8 (code 0005) uses Voucher.createdate wherever the select refers to
			// Voucher.voucherdate.
			if (unionSection == 8)
			{
				resultSql.Append(" select " + reportSqlResult.SelectSql.Replace("Voucher.voucherdate", "Voucher.createdate"));
			}
			else
			{
				resultSql.Append(" select " + reportSqlResult.SelectSql);
			}
			resultSql.Append(reportSqlResult.JoinSql);

			//防止当前sql没有关联单据
			if (!reportSqlResult.JoinSql.Contains("Voucher"))
			{
				switch (bussinessTypes)
				{
					case "0001":
						resultSql.Append(" left join ME_MemberStorage as Voucher on DetailDTO.idMemberStorageDTO=Voucher.id ");
						break;
					case "0002":
						resultSql.Append(" left join ME_MemberStorage as Voucher on DetailDTO.idMemberStorageDTO=Voucher.id ");
						break;
					case "0003":
						resultSql.Append(" left join ME_IntegralForStorage as Voucher on Voucher.id=DetailDTO.idintegralForStorageDTO ");
						break;
					case "0004":
						resultSql.Append(" left join RE_Retail as Voucher on Voucher.id=DetailDTO.idretailDTO ");
						break;
					case "0007":
						resultSql.Append(" left join RE_Retail as Voucher on Voucher.id=DetailDTO.idretailDTO ");
						break;
					default:
						break;
				}
			}
			// 储值退回需转换为单据日期
			if (unionSection == 8)
			{
				resultSql.Append(ReplaceSearchStoreInfo(reportSqlResult.WhereSql) + " and Voucher.storagetype='2125' ");
				resultSql.Append(marketingSearch);
				resultSql.Append(reportSqlResult.DataAuthSql);

			}
			else
			{
				resultSql.Append(reportSqlResult.WhereSql);
				// Codes 0001 to 0003 are limited to one voucherstate value.
				if (bussinessTypes == "0001" || bussinessTypes == "0002" || bussinessTypes == "0003")
				{
					resultSql.Append(" and Voucher.voucherstate='189' ");
				}
				// Code 0001 keeps details whose StorageType is null and drops those equal to 2126.
				if (bussinessTypes == "0001")
				{
					resultSql.Append(" and (DetailDTO.StorageType is null or DetailDTO.StorageType!=2126) ");
				}
				// Only section 2 (code 0003) skips the marketing-organ filter.
				if (unionSection != 2)
				{
					resultSql.Append(marketingSearch);
				}
				//权限过滤
				resultSql.Append(reportSqlResult.DataAuthSql);
			}

			string groupInfo = string.Empty;
			// Section 8 drops Voucher_Store columns from its GROUP BY, matching the null store
			// columns in its select.
			groupInfo = unionSection == 8 ? ReplaceGroupStoreInfo(reportSqlResult.GroupBySql) : reportSqlResult.GroupBySql;

			// The business-type expression is a constant literal within one branch, so it is
			// removed from the branch GROUP BY.
			groupInfo = RemoveGroupBusinessType(groupInfo);
			// The date swap keeps the section 8 GROUP BY consistent with its select.
			if (unionSection == 8)
			{
				groupInfo = groupInfo.Replace("Voucher.voucherdate", "Voucher.createdate");
			}
			// If only the business type was grouped, the branch gets no GROUP BY at all.
			if (!string.IsNullOrEmpty(groupInfo))
			{
				resultSql.Append(" group by " + groupInfo);
			}
			// Only the first branch built sets allGroupSql, using that branch's SpecialFields.
			if (string.IsNullOrEmpty(allGroupSql))
			{
				allGroupSql = reportSqlResult.GroupBySql.Replace(sqlContext.SpecialFields["BusinessType"], "BusinessType");//去掉字符串
			}
		}
		/// <summary>
		/// 移除汇总条件中的业务类型，并去掉可能出现的分隔符
		/// </summary>
		/// <param name="groupInfo">汇总条件</param>
		/// <returns>移除汇总条件中的业务类型后的汇总条件</returns>
		private string RemoveGroupBusinessType(string groupInfo)
		{
			// Removes the leading-comma form first, then the trailing-comma form, then a bare
			// match. Example: "Member.id,'储值消费',Voucher.x" becomes "Member.id,Voucher.x".
			string businessType = sqlContext.SpecialFields["BusinessType"];
			return groupInfo.Replace("," + businessType, string.Empty).Replace(businessType + ",", string.Empty).Replace(businessType, string.Empty).Trim(',');
		}

		/// <summary>
		/// 添加账户余额的特殊字段
		/// </summary>
		/// <param name="specialFields">特殊字段映射</param>
		private void GetBalanceStorageSpecialFields(Dictionary<string, string> specialFields)
		{
			// Both values pass Member.balancestorage, as varchar, to dbo.DR_FN_StorageEncrypt with
			// argument 1. An empty or null result becomes 0 before the conversion to
			// decimal(28,14).
			specialFields.Add("Member_balancestorage", "convert(decimal(28, 14),isnull(NULLIF(dbo.DR_FN_StorageEncrypt(convert(varchar(8000),Member.balancestorage),1),''),0))");//账户余额
			// The net balance subtracts BalanceStorageDiscount, treating null as 0.
			specialFields.Add("Member_BalanceNetStorage", "convert(decimal(28, 14),isnull(NULLIF(dbo.DR_FN_StorageEncrypt(convert(varchar(8000),Member.balancestorage),1),''),0))-ISNULL(Member.BalanceStorageDiscount,0)");//账户余额(折前)
		}
		/// <summary>
		/// Column overrides for code 0001. Amounts belonging to other types are fixed at 0, while
		/// storageamount and StorageDiscount keep the interpreter's default expressions.
		/// </summary>
		private Dictionary<string, string> GetCashStorageSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("BusinessType", "'会员储值'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}
		/// <summary>
		/// Code 0002 takes storageamount from the detail's ThisPresentAmount and fixes the discount
		/// at 0.
		/// </summary>
		private Dictionary<string, string> GetPresentAmountSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("storageamount", "DetailDTO.ThisPresentAmount");
			specialFields.Add("BusinessType", "'储值赠送'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}
		/// <summary>
		/// Code 0003 takes storageamount from the detail's ForStorageAmount.
		/// </summary>
		private Dictionary<string, string> GetIntegralForStorageSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("storageamount", "DetailDTO.ForStorageAmount");
			specialFields.Add("BusinessType", "'积分转储值'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}
		/// <summary>
		/// Code 0004 zeroes storageamount and keeps the default StorageConsumAmount and
		/// StorageConsumDiscountAmount expressions.
		/// </summary>
		private Dictionary<string, string> GetStorageConsumSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("storageamount", "0");
			specialFields.Add("BusinessType", "'储值消费'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}

		/// <summary>
		/// 替换汇总条件中关于储值退回的条件
		/// </summary>
		/// <returns>替换汇总条件中关于储值退回的汇总条件</returns>
		private string ReplaceGroupStoreInfo(string groupInfo)
		{
			// Matches a Voucher_Store column with optional commas on either side and replaces each
			// match with one comma. Example: "Member.id,Voucher_Store.name,Voucher.x" becomes
			// "Member.id,Voucher.x".
			Regex storeReg = new Regex(@"((,|)Voucher_Store\.(\w*)(,|))");
			foreach (Match item in storeReg.Matches(groupInfo))
			{
				string matchedText = item.Groups[1].Value;
				groupInfo = groupInfo.Replace(matchedText, ",");
			}
			// Trimming and collapsing repeated commas cleans up the separators left where matches
			// were adjacent or at the ends.
			return groupInfo.Trim(',').Replace(",,,", ",").Replace(",,", ",");
		}
		/// <summary>
		/// 替换查询条件中关于储值退回的条件
		/// </summary>
		/// <returns>替换查询条件中关于储值退回的查询条件</returns>
		private static string ReplaceSearchStoreInfo(string name)
		{
			// Swaps the document date for the creation date throughout the where clause.
			name = name.Replace("Voucher.voucherdate", "Voucher.createdate");
			// Each condition of the form Voucher_Store field, optional < or > characters, = and a
			// quoted value without whitespace becomes 1=1, so surrounding and/or structure stays
			// valid. Example: "Voucher_Store.id>='12'" becomes "1=1".
			Regex regex = new Regex(@"(Voucher_Store.(\w*)((<|>)*)='(\S*)')");
			foreach (Match item in regex.Matches(name))
			{
				string matchedText = item.Groups[1].Value;
				name = name.Replace(matchedText, "1=1");
			}
			return name;
		}

		/// <summary>
		/// Code 0005 rows carry null store id, code and name, and zero for every amount except the
		/// logout balance.
		/// </summary>
		private Dictionary<string, string> GetLogoutBalanceAmountSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("Voucher_Store_id", "null");
			specialFields.Add("Voucher_Store_code", "null");
			specialFields.Add("Voucher_Store_name", "null");
			specialFields.Add("storageamount", "0");
			specialFields.Add("BusinessType", "'储值注销'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}

		/// <summary>
		/// Code 0006 takes storageamount from the voucher's givechangeforstorageamount.
		/// </summary>
		private Dictionary<string, string> GetGiveChangeForStorageConsumSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("storageamount", "Voucher.givechangeforstorageamount");
			specialFields.Add("BusinessType", "'找零转储值'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}

		/// <summary>
		/// Code 0007 takes storageamount from the voucher's ReFoundForStorage.
		/// </summary>
		private Dictionary<string, string> GetReFoundForStorageSpecialFields()
		{
			Dictionary<string, string> specialFields = new Dictionary<string, string>();
			specialFields.Add("storageamount", "Voucher.ReFoundForStorage");
			specialFields.Add("BusinessType", "'退款转储值'");
			specialFields.Add("CurBusinessType", "'" + this.bussinessTypesText + "'");
			specialFields.Add("StorageConsumAmount", "0");
			specialFields.Add("StorageDiscount", "0");
			specialFields.Add("Member_logoutbalancestorage", "0");
			specialFields.Add("StorageConsumDiscountAmount", "0");
			GetBalanceStorageSpecialFields(specialFields);
			return specialFields;
		}

		/// <summary>
		/// Maps the MemberDTO permission object to Member.id; used only for the 0005 branch.
		/// </summary>
		protected Dictionary<string, string> GetDataAuthFieldMappingForLogout()
		{
			return new Dictionary<string, string>()
				{
					{"MemberDTO","Member.id"}
				};
		}
		/// <summary>
		/// 运行查询联查报表
		/// </summary>
		/// <param name="context">报表处理上下文</param>
		/// <returns>报表联查Sql及联查窗口信息</returns>
		public ReportAssociateResult ExecuteAssociate(ReportQueryContext context)
		{
			// Builds only DetailIDSql. The target detail report's name chooses which table is
			// queried and which left-join section is used.
			ReportSqlContext reportQueryContext = base.InitReportSqlContextForAssociate(context);
			StringBuilder resultSql = new StringBuilder();
			// BusinessType is the clicked row's type label; CurBusinessType is the selected-types
			// text carried in the literal column.
			string bussinessTypes = HttpUtility.UrlDecode(reportQueryContext.QueryString["BusinessType"]);
			string curBussinesTypes = HttpUtility.UrlDecode(reportQueryContext.QueryString["CurBusinessType"]);
			// 储值退回的DetalisIdSql
			if (reportQueryContext.QueryString["ReportName"].Equals("RE_RetailPaymentDetailRpt", StringComparison.OrdinalIgnoreCase))
			{
				// Each branch blanks BusinessType in the query string before building the where
				// clause, then replaces any remaining "BusinessType" text with '', because the
				// detail tables have no such column.
				reportQueryContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(reportName, 4);
				reportQueryContext.QueryString["BusinessType"] = string.Empty;
				string wheresql = ReportSqlBuilder.GetWhereSql(reportQueryContext);
				wheresql = wheresql.Replace("BusinessType", "''");
				// If the clicked row is not of this branch's type, the where clause becomes "where
				// 1 = 2" and no ids are returned.
				wheresql = UrlBusinessType(bussinessTypes, curBussinesTypes, wheresql, "储值消费");
				resultSql.Append("select id from RE_Retail_Storage DetailDTO " + wheresql);
			}
			else if (reportQueryContext.QueryString["ReportName"].Equals("ME_IntegralForStorageDetailRpt", StringComparison.OrdinalIgnoreCase))
			{
				reportQueryContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(reportName, 2);
				reportQueryContext.QueryString["BusinessType"] = string.Empty;
				string wheresql = ReportSqlBuilder.GetWhereSql(reportQueryContext);
				wheresql = wheresql.Replace("BusinessType", "''");
				wheresql = UrlBusinessType(bussinessTypes, curBussinesTypes, wheresql, "积分转储值");
				resultSql.Append("select id from ME_IntegralForStorage_b DetailDTO " + wheresql);
			}
			else if (reportQueryContext.QueryString["ReportName"].Equals("ME_MemberRetailDetailRpt", StringComparison.OrdinalIgnoreCase))
			{
				reportQueryContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(reportName, 16);
				reportQueryContext.QueryString["BusinessType"] = string.Empty;
				string wheresql = ReportSqlBuilder.GetWhereSql(reportQueryContext);
				wheresql = wheresql.Replace("BusinessType", "''");
				wheresql = UrlBusinessType(bussinessTypes, curBussinesTypes, wheresql, "找零转储值");
				// Only retail records with a nonzero, non-null change-to-storage amount are
				// returned.
				resultSql.Append("select id from AA_DR_MemberRetail Voucher " + wheresql + " and Voucher.givechangeforstorageamount is not null and Voucher.givechangeforstorageamount!=0");
			}
			else //非储值消费
			{
				// Any other report name falls through to the member storage detail table, using
				// section 1.
				reportQueryContext.FieldsAndLeftTablesMappingInfo = ReportSqlBuilder.GetLeftJoinMapping(reportName, 1);
				reportQueryContext.QueryString["BusinessType"] = string.Empty;
				string wheresql = ReportSqlBuilder.GetWhereSql(reportQueryContext);
				wheresql = wheresql.Replace("BusinessType", "''");
				wheresql = UrlBusinessTypeStorage(bussinessTypes, curBussinesTypes, wheresql);
				//DetailIDSql为会员储值
				resultSql.Append("select id from ME_MemberStorageDetail_b DetailDTO " + wheresql);
				// For the present type, only details with a nonzero, non-null present amount are
				// kept.
				if (bussinessTypes == "储值赠送")
				{
					resultSql.Append(" and DetailDTO.thispresentamount is not null and DetailDTO.thispresentamount!=0 ");
				}
			}
			ReportAssociateResult rarResult = new ReportAssociateResult()
			{
				DetailIDSql = resultSql.ToString()
			};
			return rarResult;
		}
		/// <summary>
		/// bType takes precedence: it must equal bName exactly. Otherwise cbType must contain
		/// bName. If both are empty, wheresql is returned unchanged. Example: bType "储值赠送" with
		/// bName "储值消费" gives "where 1 = 2".
		/// </summary>
		private static string UrlBusinessType(string bType, string cbType, string wheresql, string bName)
		{
			if (!string.IsNullOrEmpty(bType))
			{
				if (bType != bName)
				{
					wheresql = "where 1 = 2";
				}
			}
			else if (!string.IsNullOrEmpty(cbType))
			{
				if (!cbType.Contains(bName))
				{
					wheresql = "where 1 = 2";
				}
			}
			return wheresql;
		}
		/// <summary>
		/// Same rule as UrlBusinessType, but bType may be either of two labels and cbType may
		/// contain either of two labels.
		/// </summary>
		private static string UrlBusinessTypeStorage(string bType, string cbType, string wheresql)
		{
			if (!string.IsNullOrEmpty(bType))
			{
				if (bType != "会员储值" && bType != "储值赠送")
				{
					wheresql = "where 1 = 2";
				}
			}
			else if (!string.IsNullOrEmpty(cbType))
			{
				if (!cbType.Contains("现金储值") && !cbType.Contains("储值赠送"))
				{
					wheresql = "where 1 = 2";
				}
			}
			return wheresql;
		}


		/// <summary>
		/// 分组SQL
		/// </summary>
		/// <returns>分组SQL</returns>
		private string GroupSql()
		{
			string strGroupSql = "";
			// Emits the union's output aliases for each group column in group order. Visible
			// descriptive columns are added next to their id so they can appear in the outer
			// select.
			GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution);
			Dictionary<string, ReportTableColumnInfo> showFields = GetShowFields();//获取勾选的可显示字段
			foreach (GroupColumnInfo item in groupColumnInfoCollection.GroupColumnInfos)
			{
				if (item.ColumnName == "Member_id")
				{
					strGroupSql = strGroupSql + "Member_id,";
					if (showFields.ContainsKey("Member_code"))
					{
						strGroupSql = strGroupSql + "Member_code,";
					}
					if (showFields.ContainsKey("Member_cardcode"))
					{
						strGroupSql = strGroupSql + "Member_cardcode,";
					}
					if (showFields.ContainsKey("Member_name"))
					{
						strGroupSql = strGroupSql + "Member_name,";
					}
					if (showFields.ContainsKey("Member_cardprintdate"))
					{
						strGroupSql = strGroupSql + "Member_cardprintdate,";
					}
					continue;
				}
				if (item.ColumnName == "MemberType_id")
				{
					strGroupSql = strGroupSql + "MemberType_id,";
					if (showFields.ContainsKey("MemberType_name"))
					{
						strGroupSql = strGroupSql + "MemberType_name,";
					}
					if (showFields.ContainsKey("MemberType_code"))
					{
						strGroupSql = strGroupSql + "MemberType_code,";
					}
					continue;
				}
				if (item.ColumnName == "Voucher_Store_id")
				{
					strGroupSql = strGroupSql + "Voucher_Store_id,";
					if (showFields.ContainsKey("Voucher_Store_name"))
					{
						strGroupSql = strGroupSql + "Voucher_Store_name,";
					}
					if (showFields.ContainsKey("Voucher_Store_code"))
					{
						strGroupSql = strGroupSql + "Voucher_Store_code,";
					}
					continue;
				}

				// Marketing-organ grouping emits level columns. Example: MutiGroupLevelS 1 and
				// MutiGroupLevel 3 give
				// "IDMarketingOrgan_lev1,MarketingOrgan_lev1,IDMarketingOrgan_lev3,MarketingOrgan_lev3,".
				if (item.ColumnName == "IDMarketingOrgan")
				{
					if (item.MutiGroupLevelS == item.MutiGroupLevel)
					{
						strGroupSql = strGroupSql + "IDMarketingOrgan_lev" + item.MutiGroupLevelS.ToString() + ",MarketingOrgan_lev" + item.MutiGroupLevelS.ToString() + ",";
					}
					else
					{
						strGroupSql = strGroupSql + "IDMarketingOrgan_lev" + item.MutiGroupLevelS.ToString() + ",MarketingOrgan_lev" + item.MutiGroupLevelS.ToString() + ","
							+ "IDMarketingOrgan_lev" + item.MutiGroupLevel.ToString() + ",MarketingOrgan_lev" + item.MutiGroupLevel.ToString() + ",";
					}
					continue;
				}
				// Any other group column is used by its name as it stands.
				strGroupSql = strGroupSql + item.ColumnName + ",";
			}
			// Drops the trailing comma; this assumes at least one group column was appended.
			strGroupSql = strGroupSql.Substring(0, strGroupSql.Length - 1);
			return strGroupSql;
		}
		/// <summary>
		/// 获取显示信息(得到挑选的字段)
		/// </summary>
		/// <returns>显示表列字段全名-> 显示表列字段</returns>
		private Dictionary<string, ReportTableColumnInfo> GetShowFields()
		{
			// Returns the displayable, displayed leaf columns by field name. A parent column is
			// replaced by its children. Field names must be unique, because Dictionary.Add throws
			// on a duplicate.
			IList<ReportTableColumnInfo> reportTableInfoList = sqlContext.VisibleColumnsInfoList;
			Dictionary<string, ReportTableColumnInfo> displayDic = new Dictionary<string, ReportTableColumnInfo>();
			foreach (ReportTableColumnInfo reportTableColumn in reportTableInfoList)
			{
				if (reportTableColumn.Childs.Count == 0)
				{
					if (reportTableColumn.CanDisplay && reportTableColumn.Display)
					{
						displayDic.Add(reportTableColumn.FieldName, reportTableColumn);
					}
				}
				else
				{
					//聚合列可能存在字列没有取到主表
					foreach (ReportTableColumnInfo item in reportTableColumn.Childs)
					{
						if (item.CanDisplay && item.Display)
						{
							displayDic.Add(item.FieldName, item);
						}
					}
				}
			}
			return displayDic;
		}
		


		/// <summary>
		/// 初始化列
		/// </summary>
		protected override void InitColumn()
		{
			// Reads the business-type selection from the user's current saved search plan for this
			// report and search style.
			SearchPlanItemCollection hu = searchService.GetCurrentSearchPlan(sqlContext.QueryString["ReportName"].Trim(),
				sqlContext.CurrentSearchStyle, sqlContext.UserID).SearchPlanItems;
			GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution);
			SearchPlanItem businessTypeSearchItem = hu.FindByFieldName("BussinessType");
			//添加业务类型
			Dictionary<string, bool> fieldIsDisplay_bussinessTypes = new Dictionary<string, bool>();
			// With a selection, each amount column is shown only if one of its codes is selected.
			// With no selection, all three are shown.
			if (businessTypeSearchItem != null
				&& (!string.IsNullOrEmpty(businessTypeSearchItem.BeginValue)))
			{
				//不包含0001,0002,0003,0006,0007 （储值记账，储值赠送，积分转储值，退款转储值），就不显示储值记账
				if (!businessTypeSearchItem.BeginValue.Contains("0001")
					&& !businessTypeSearchItem.BeginValue.Contains("0002")
					&& !businessTypeSearchItem.BeginValue.Contains("0003")
					&& !businessTypeSearchItem.BeginValue.Contains("0006")
					&& !businessTypeSearchItem.BeginValue.Contains("0007"))
				{
					fieldIsDisplay_bussinessTypes.Add("storageamount", false);
				}
				else
				{
					fieldIsDisplay_bussinessTypes.Add("storageamount", true);
				}
				if (!businessTypeSearchItem.BeginValue.Contains("0004"))
				{
					fieldIsDisplay_bussinessTypes.Add("StorageConsumAmount", false);
				}
				else
				{
					fieldIsDisplay_bussinessTypes.Add("StorageConsumAmount", true);
				}
				if (!businessTypeSearchItem.BeginValue.Contains("0005"))
				{
					fieldIsDisplay_bussinessTypes.Add("Member_logoutbalancestorage", false);
				}
				else
				{
					fieldIsDisplay_bussinessTypes.Add("Member_logoutbalancestorage", true);
				}
			}
			else
			{
				fieldIsDisplay_bussinessTypes.Add("storageamount", true);
				fieldIsDisplay_bussinessTypes.Add("StorageConsumAmount", true);
				fieldIsDisplay_bussinessTypes.Add("Member_logoutbalancestorage", true);
			}
			// The SM/NewRetail account option turns discount columns on when its value is "1".
			AccInformationDTO storageDiscountInfo = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("SM", "NewRetail");
			bool isStorageDiscount = "1" == storageDiscountInfo.Value;


			//分组了会员
			if (groupColumnInfoCollection.IsExistGroup("Member.id"))
			{
				fieldIsDisplay_bussinessTypes.Add("Member_balancestorage", true);//账户余额
			}
			else
			{
				fieldIsDisplay_bussinessTypes.Add("Member_balancestorage", false);//账户余额
			}
			//分组了会员，启用储值折扣管理，FASLSE
			if (groupColumnInfoCollection.IsExistGroup("Member.id") & isStorageDiscount)
			{
				fieldIsDisplay_bussinessTypes.Add("Member_BalanceStorageDiscount", true);
				fieldIsDisplay_bussinessTypes.Add("Member_BalanceNetStorage", true);
			}
			else
			{
				fieldIsDisplay_bussinessTypes.Add("Member_BalanceStorageDiscount", false);//账户优惠金额
				fieldIsDisplay_bussinessTypes.Add("Member_BalanceNetStorage", false);
			}
			//业务类型,启用储值折扣,FALSE
			if (groupColumnInfoCollection.IsExistGroup("BusinessType") || !isStorageDiscount)
			{
				fieldIsDisplay_bussinessTypes.Add("StorageDiscount", false);//优惠金额
			}
			else if (isStorageDiscount)
			{
				fieldIsDisplay_bussinessTypes.Add("StorageDiscount", true);//优惠金额
			}
			if (isStorageDiscount)
			{
				fieldIsDisplay_bussinessTypes.Add("StorageConsumDiscountAmount", true);
			}
			else
			{
				fieldIsDisplay_bussinessTypes.Add("StorageConsumDiscountAmount", false);
			}
			// Both can-display and display flags are set from the same map before the base class
			// initialises the columns.
			reportService.SetCanDisplayForTableCol(sqlContext.ReportSolution, fieldIsDisplay_bussinessTypes);
			reportService.SetDisplayForTableCol(sqlContext.ReportSolution, fieldIsDisplay_bussinessTypes);
			base.InitColumn();
		}

		/// <summary>
		/// Always true, so the report solution is always treated as changed.
		/// </summary>
		protected override bool ReportSolutionChange
		{
			get
			{
				return true;
			}
		}
	}
}
