/*
 * Sets up the search-condition controls of the formula query panels. The base controller's
 * SetSearchPlanInfo first runs the inherited setup, then matches each SearchItem's FieldName,
 * ignoring case, and fills its CtrlInfo with enum lists, value types, reference filters or edit
 * locks. The list builders are virtual, so each formula controller reuses the base behaviour and
 * replaces only the piece it needs. The QC/QM family widens the direction list, and several
 * controllers override AccountDTORefWhereInit to narrow the account reference by class code,
 * direction, accounting year and marketing organization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base.SearchPlan;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.FI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.SR.GL.UIP.Formula
{
    /// <summary>
    /// Shared parent of the QC, QM, SQC and SQM controllers; the only thing it changes from the
    /// base is the direction list.
    /// </summary>
    public class FormulaQCQMBaseController : FormulaBaseController
    {
        /// <summary>
        /// Replaces the base three-entry direction list with five entries. It keeps the base
        /// entries with Ids 652 and 653 and Codes 00 and 01, adds Codes 02 and 03 under Ids 1652
        /// and 1653, and ends with the same empty entry, Id 1654. SetSearchPlanInfo has already set
        /// ValueType to Code before this runs, so the value stored is the Code, such as "02", and
        /// not the Id.
        /// </summary>
        protected override void DCDirectionInit(SearchItem item)
        {
            EnumItem[] enumItems = new EnumItem[5];
            enumItems[0] = new EnumItem() { Id = "652", Code = "00", Name = "借方" };
            enumItems[1] = new EnumItem() { Id = "653", Code = "01", Name = "贷方" };
            enumItems[2] = new EnumItem() { Id = "1652", Code = "02", Name = "自借" };
            enumItems[3] = new EnumItem() { Id = "1653", Code = "03", Name = "自贷" };
            // An entry with empty Code and Name sits last, as in the base list, giving the list a
            // blank choice after the real ones.
            enumItems[4] = new EnumItem() { Id = "1654", Code = string.Empty, Name = string.Empty };
            item.CtrlInfo.EnumName = item.FieldName;
            item.CtrlInfo.EnumItems = enumItems;
        }
    }

    /// <summary>
    /// 期初余额科目余额
    /// </summary>
    public class FormulaQCController : FormulaQCQMBaseController
    {
    }

	/// <summary>
	/// 期末余额科目余额
	/// </summary>
	public class FormulaQMController : FormulaQCQMBaseController
	{
	}

	/// <summary>
	/// 借贷余额
	/// </summary>
	public class FormulaSQCController : FormulaQCQMBaseController
	{
	}

	/// <summary>
	/// 期末余额科目余额
	/// </summary>
	public class FormulaSQMController : FormulaQCQMBaseController
	{
	}

	/// <summary>
	/// 现金流量累计净流人,不看方向
	/// </summary>
	public class FormulaXJLLController : FormulaBaseController
	{
	}

	/// <summary>
	/// 现金流量累计净流人,看方向
	/// </summary>
	public class FormulaLXJLLController : FormulaBaseController
	{
	}

	/// <summary>
	/// 现金流量当期余额
	/// </summary>
	public class FormulaDXQMController : FormulaBaseController
	{
	}

	/// <summary>
	/// 现金流量方向科目
	/// </summary>
	public class FormulaDXLFSController : FormulaBaseController
	{
	}
	/// <summary>
	/// ReportOP 公式
	/// </summary>
	public class FormulaBaseController : SearchPlanExtenderBase
	{
		/// <summary>
		/// 公式查询条件扩展
		/// </summary>
		/// <param name="item"></param>
		public override void SetSearchPlanInfo(SearchItem item)
		{
			// The inherited setup runs first, so every branch below only overrides or adds
			// settings. A FieldName that matches no branch keeps just what the base class set.
			base.SetSearchPlanInfo(item);

			// Both account fields share the same code-valued reference setup, and both pass
			// through AccountDTORefWhereInit. That hook is empty here, so the account reference
			// stays unfiltered unless a subclass overrides it.
			if (item.FieldName.Equals("AccountCode",StringComparison.OrdinalIgnoreCase)
				|| item.FieldName.Equals("OpponentAccountCode",StringComparison.OrdinalIgnoreCase))
			{
				item.CtrlInfo.ValueType = "Code";
				item.CtrlInfo.RefShowField="Code";
				// This call comes after ValueType and RefShowField are set, so an override only
				// has to add the RefWhere and DropDownWhere filters.
				AccountDTORefWhereInit(item);
			}
			else if(item.FieldName.Equals("CashFlowInfoProject", StringComparison.OrdinalIgnoreCase)||
					item.FieldName.Equals("Currency", StringComparison.OrdinalIgnoreCase))//现金流量项目和币种获取值为Code
			{
				item.CtrlInfo.ValueType = "Code";
				item.CtrlInfo.RefShowField = "Code";
			}

            else if (item.FieldName.Equals("SummaryMatchingType", StringComparison.OrdinalIgnoreCase))//摘要匹配方式
			{
				// Only the value type changes here; no enum list or reference filter is attached
				// to this field.
				item.CtrlInfo.ValueType = "Code";
			}
            else if (item.FieldName.Equals("IsContain", StringComparison.OrdinalIgnoreCase))//是否包含
			{
				IsContainInit(item);
			}
            else if (item.FieldName.Equals("Year", StringComparison.OrdinalIgnoreCase))//年
			{
				// The year list is built first and then editing is switched off, so the user must
				// pick one of the listed years.
				YearInit(item);
                item.CtrlInfo.AllowEdit = false;
			}
            else if (item.FieldName.Equals("Period", StringComparison.OrdinalIgnoreCase))//期间
			{
				PeriodInit(item);
			}
            else if (item.FieldName.Equals("DCDirection", StringComparison.OrdinalIgnoreCase))//方向
			{
				// ValueType is set before the list is built, so the Code of the chosen entry is
				// stored whichever DCDirectionInit override runs.
				item.CtrlInfo.ValueType="Code";
				DCDirectionInit(item);
			}
            else if (item.FieldName.Equals("EAPAccount", StringComparison.OrdinalIgnoreCase))//账套
			{
				EAPAccountInit(item);
			}
            else if (item.FieldName.Equals("KeyWord", StringComparison.OrdinalIgnoreCase))//命中条件关键字
			{
				KeyWordInit(item);
			}
            else if (item.FieldName.Equals("GetValue", StringComparison.OrdinalIgnoreCase))
			{
				// The default text is fixed and editing is turned off, so this field always shows
				// the same preset value.
				item.BeginDefaultText = "本币";
				item.CtrlInfo.AllowEdit = false;
			}
            else if (item.FieldName.StartsWith("AuxAcc", StringComparison.OrdinalIgnoreCase)
					 || item.FieldName.Equals("PartnerClass", StringComparison.OrdinalIgnoreCase)
					 || item.FieldName.Equals("ProjectClass", StringComparison.OrdinalIgnoreCase)
					 || item.FieldName.Equals("InventoryClass", StringComparison.OrdinalIgnoreCase))
			{
				AuxAccInit(item);//辅助核算
			}
            else if (item.FieldName.StartsWith("ExAuxAcc", StringComparison.OrdinalIgnoreCase))
			{
				ExAuxAccInit(item);//辅助核算
			}

		}

		/// <summary>
		/// 是否包含
		/// </summary>
		/// <param name="item"></param>
		protected void IsContainInit(SearchItem item)
		{
			// Builds a fixed three-entry list: Id 0 with Code Y, Id 1 with Code N, and a last
			// entry with empty Code and Name.
			IList<EnumItem> enumItems = new List<EnumItem>();
			EnumItem enumItem = new EnumItem();
			enumItem.Id = "0";
			enumItem.Code = "Y";
			enumItem.Name = "是";
			enumItems.Add(enumItem);

			enumItem = new EnumItem();
			enumItem.Id = "1";
			enumItem.Code = "N";
            enumItem.Name = "否";
			enumItems.Add(enumItem);

			enumItem = new EnumItem();
			enumItem.Id = "2";
			enumItem.Code = string.Empty;
			enumItem.Name = string.Empty;
			enumItems.Add(enumItem);

			// The field name doubles as the enum name, the same pattern every list builder in this
			// file follows.
			item.CtrlInfo.EnumName = item.FieldName;
			item.CtrlInfo.EnumItems = enumItems.ToArray();
		}

		/// <summary>
		/// 年
		/// </summary>
		/// <param name="item"></param>
        protected virtual void YearInit(SearchItem item)
        {
            // The year table comes from the period service field, which is created when the
            // controller is constructed; this method is its only user.
            UFTable yearTable = periodService.GetYears();
            EnumItem enumITem;
            IList<EnumItem> enumItems = new List<EnumItem>();
            // The login period's current year is the lower bound; years in the table below it are
            // left out of the list.
            int currentYear = BusinessContext.Current.AccountInfo.LoginPeriod.CurrentYear;
            // The loop starts at -2 so that its first two passes add the two relative entries
            // before any table row is read. Example: rows 2022, 2023 and 2024 with a login year of
            // 2023 give 年 (Id -2), 上年 (Id -1), 2023 (Id 1) and 2024 (Id 2).
            for (int i = -2; i < yearTable.DataTable.Rows.Count; i++)
            {
                if (i == -2)
                {
                    enumITem = new EnumItem();
                    enumITem.Id = "-2";
                    enumITem.Code = "年";
                    enumITem.Name = enumITem.Code;
                    enumItems.Add(enumITem);
                }
                else if (i == -1)
                {
                    enumITem = new EnumItem();
                    enumITem.Id = "-1";
                    enumITem.Code = "上年";
                    enumITem.Name = enumITem.Code;
                    enumItems.Add(enumITem);
                }
                else if (Convert.ToInt32(yearTable.DataTable.Rows[i]["currentyear"].ToString()) >= currentYear)
                {
                    enumITem = new EnumItem();
                    // The Id is the table row index, not the year. It can therefore skip numbers
                    // where earlier rows were filtered out, as row 0 is in the example above.
                    enumITem.Id = i.ToString();
                    enumITem.Code = yearTable.DataTable.Rows[i]["currentyear"].ToString();
                    enumITem.Name = yearTable.DataTable.Rows[i]["currentyear"].ToString();
                    enumItems.Add(enumITem);
                }
            }
            item.CtrlInfo.EnumName = item.FieldName;
            item.CtrlInfo.EnumItems = enumItems.ToArray();
        }

		/// <summary>
		/// 期间,参照自定义函数公式当期余额，年可选项从期间表中取，期间与年联动
		/// </summary>
		/// <param name="item"></param>
        protected virtual void PeriodInit(SearchItem item)
        {
            // Unlike the year list, the period list is fixed and does not consult the period
            // service. Month entries use Ids 0 and 1, quarter entries Ids 100 and 101.
            EnumItem enumITem;
            IList<Ufida.T.EAP.Domains.EnumItem> enumItems = new List<EnumItem>();
            enumITem = new EnumItem();
            enumITem.Id = "0";
            enumITem.Code = "月";
            enumITem.Name = enumITem.Code;
            enumItems.Add(enumITem);

            enumITem = new EnumItem();
            enumITem.Id = "1";
            enumITem.Code = "上月";
            enumITem.Name = enumITem.Code;
            enumItems.Add(enumITem);

            enumITem = new EnumItem();
            enumITem.Id = "100";
            enumITem.Code = "季";
            enumITem.Name = enumITem.Code;
            enumItems.Add(enumITem);

            enumITem = new EnumItem();
            enumITem.Id = "101";
            enumITem.Code = "上季";
            enumITem.Name = enumITem.Code;
            enumItems.Add(enumITem);

            item.CtrlInfo.EnumName = item.FieldName;
            item.CtrlInfo.EnumItems = enumItems.ToArray();
        }

		/// <summary>
		/// 方向
		/// </summary>
		/// <param name="item"></param>
		protected virtual void DCDirectionInit(SearchItem item)
		{
			// The base direction list has two real entries, Ids 652 and 653 with Codes 00 and 01,
			// plus an empty last entry. FormulaQCQMBaseController overrides this method to add two
			// more entries.
			IList<EnumItem> enumItems = new List<EnumItem>();
			EnumItem enumItem = new EnumItem();
			enumItem = new EnumItem() { Id = "652", Code = "00", Name = "借方" };
			enumItems.Add(enumItem);
			enumItem = new EnumItem() { Id = "653", Code = "01", Name = "贷方" };
			enumItems.Add(enumItem);
			enumItem = new EnumItem() { Id = "1654", Code = string.Empty, Name = string.Empty };
			enumItems.Add(enumItem);

			item.CtrlInfo.EnumName = item.FieldName;
			item.CtrlInfo.EnumItems = enumItems.ToArray();
		}

		/// <summary>
		/// 账套
		/// </summary>
		/// <param name="item"></param>
		protected virtual void EAPAccountInit(SearchItem item)
		{
			// The current user is cast to UserInfo to read AccountTrueID, so a user object of any
			// other type throws an InvalidCastException.
			var accountTrueId=((UserInfo)TPContext.Current.User).AccountTrueID;
			// The reference filter carries a colon after Key@ and the drop-down filter does not.
			// The account overrides below follow the same split, prefixing ":" only on RefWhere.
			item.CtrlInfo.RefWhere="Key@:Key_RefMultiCompanyClassMapDTO_0001#"+ accountTrueId;
			item.CtrlInfo.DropDownWhere="Key@Key_RefMultiCompanyClassMapDTO_0001#"+ accountTrueId;
			item.CtrlInfo.RefCategoryTree = true;//支持参照树型结构

		}

		/// <summary>
		/// 命中条件关键字
		/// </summary>
		/// <param name="item"></param>
		public virtual void KeyWordInit(SearchItem item)
		{

			// A single fixed choice, Id 1 and Code 1, with Position 1.
			IList<EnumItem> enums = new List<EnumItem>();
			enums.Add(new EnumItem() { Id = "1", Code = "1", Name = "账套", Position = 1 });
			item.CtrlInfo.EnumName = item.FieldName;
			item.CtrlInfo.EnumItems = enums.ToArray();
		}

		/// <summary>
		/// 辅助核算设置
		/// </summary>
		/// <param name="item"></param>
		public virtual void AuxAccInit(SearchItem item)
		{
			// The reference keeps the Code as the value, sorts by Code and opens as a drop-down
			// grid.
			item.CtrlInfo.ValueType = "Code";
			item.CtrlInfo.RefSortField = "Code";
			item.CtrlInfo.DropDownStyle = "DropDownGrid";
		}

		/// <summary>
		/// 拓展辅助核算设置
		/// </summary>
		/// <param name="item"></param>
		public virtual void ExAuxAccInit(SearchItem item)
		{
			// These settings match AuxAccInit, but as a separate virtual method it lets a subclass
			// change extended aux fields without touching the ordinary ones.
			item.CtrlInfo.ValueType = "Code";
			item.CtrlInfo.RefSortField = "Code";
			item.CtrlInfo.DropDownStyle = "DropDownGrid";
		}
        
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected virtual void AccountDTORefWhereInit(SearchItem item)
        {

        }

        #endregion

        /// <summary>
        /// Created through ServiceFactory once per controller instance; YearInit reads years from
        /// it.
        /// </summary>
        private IPeriodService periodService = ServiceFactory.getService<IPeriodService>();
    }

	/// <summary>
	/// 发生数科目余额
	/// </summary>
	public class FormulaSFSController : FormulaBaseController
	{
	}

	/// <summary>
	/// 本年发生科目余额
	/// </summary>
	public class FormulaSLFSController : FormulaBaseController
	{
	}

	/// <summary>
	/// 单位发生科目余额
	/// </summary>
	public class FormulaSDFSController : FormulaBaseController
	{
	}

	/// <summary>
	/// 累计发生科目余额
	/// </summary>
	public class FormulaLFSController : FormulaBaseController
	{
	}


	/// <summary>
	/// 发生科目余额
	/// </summary>
	public class FormulaFSController : FormulaBaseController
	{
	}

	/// <summary>
	/// 单位发生科目余额
	/// </summary>
	public class FormulaDFSController : FormulaBaseController
	{
	}

	/// <summary>
	/// 借贷方金额科目余额
	/// </summary>
	public class FormulaJEController : FormulaBaseController
	{
	}

	/// <summary>
	/// 发生借贷方金额科目余额
	/// </summary>
	public class FormulaSJEController : FormulaBaseController
	{
	}

	/// <summary>
	/// 发生取值
	/// </summary>
	public class FormulaFZZJController : FormulaBaseController
	{
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			// The filter is scoped to the logged-in accounting year and the current marketing
			// organization, both read fresh on every call.
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// The two values are formatted directly into the condition text. Example: with year
			// 2024 and organization 5, the tail reads AccountingYear = 2024 and IdMarketingOrgan =
			// 5.
			string refCondition = String.Format(" 1=1 and  [AccounttypeDTO].ClassCode='02' and  AccountDTO.AccountingYear = {0} and AccountDTO.IdMarketingOrgan = {1} ", accountantYear, curOrgnId);

			// The same condition feeds both controls; only RefWhere gets the leading colon.
			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion
		
	}

	/// <summary>
	/// 现金期初科目
	/// </summary>
	public class FormulaXJQCController : FormulaBaseController
	{
         #region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
            var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
            var curOrgnId = FIUtils.GetMarketingOrganId();
			// Keeps accounts flagged as cash, bank or cash-equivalent. FormulaXJQMController
			// builds the identical condition.
			string refCondition = String.Format(" 1=1 and  (iscash=1 or isbank=1 or iscashequivalents=1) and  AccountDTO.AccountingYear = {0} and AccountDTO.IdMarketingOrgan = {1} ", accountantYear, curOrgnId);

			// RefWhere is prefixed with ":", DropDownWhere takes the bare condition, matching the
			// other overrides.
			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
           
        }

        #endregion
		
	}

	/// <summary>
	/// 现金期末科目
	/// </summary>
	public class FormulaXJQMController : FormulaBaseController
	{ 
      #region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// This condition is the same as FormulaXJQCController's, so editing one without the
			// other makes the two lists disagree.
			string refCondition = String.Format(" 1=1 and  (iscash=1 or isbank=1 or iscashequivalents=1) and  AccountDTO.AccountingYear = {0} and AccountDTO.IdMarketingOrgan = {1} ", accountantYear, curOrgnId);

			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion	
	}

	/// <summary>
	/// 资产出账科目
	/// </summary>
	public class FormulaZCCZController : FormulaBaseController
	{
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// The direction value 652 is passed as the first format argument, so the indices shift
			// and year and organization fill {1} and {2}. 652 is the Id that DCDirectionInit gives
			// its first direction entry.
			string refCondition = String.Format(" 1=1 and [AccounttypeDTO].ClassCode='06' and dcdirection={0} and  AccountDTO.AccountingYear = {1} and AccountDTO.IdMarketingOrgan = {2} ", 
								                "652",
							                    accountantYear, 
							                    curOrgnId);

			// Both controls share the condition; only the reference form carries the colon prefix.
			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion
		
	}

	/// <summary>
	/// 资产结算科目
	/// </summary>
	public class FormulaZCJSController : FormulaBaseController
	{
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// Accepts either of two class codes through the OR group, which the parentheses keep
			// separate from the year and organization tests.
			string refCondition = String.Format(" 1=1 and ( [AccounttypeDTO].ClassCode='01' or [AccounttypeDTO].ClassCode='05') and  AccountDTO.AccountingYear = {0} and AccountDTO.IdMarketingOrgan = {1} ", accountantYear, curOrgnId);

			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion
		
	}

	/// <summary>
	/// 暂估贷方发生科目
	/// </summary>
	public class FormulaZJTXFSController : FormulaBaseController
	{
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// Same shape as FormulaZCCZController but with class code 01 and direction 653, the Id
			// of the second base direction entry.
			string refCondition = String.Format(" 1=1 and [AccounttypeDTO].ClassCode='01' and dcdirection={0} and  AccountDTO.AccountingYear = {1} and AccountDTO.IdMarketingOrgan = {2} ", 
								                "653",
							                    accountantYear, 
							                    curOrgnId);

			// The colon-prefixed form goes to the reference and the plain form to the drop-down,
			// as elsewhere in this file.
			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion
		
	}

	/// <summary>
	/// 费用付款发生科目
	/// </summary>
	public class FormulaFJYFSController : FormulaBaseController
	{
		#region 科目
        /// <summary>
		/// 科目编码设数据过滤
		/// </summary>
		/// <param name="item"></param>
        protected override void AccountDTORefWhereInit(SearchItem item)
        {
			var accountantYear = BusinessContext.Current.UserInfo.AccountantYear;
			var curOrgnId = FIUtils.GetMarketingOrganId();
			// This condition is the same as FormulaZCCZController's, with class code 06 and
			// direction 652.
			string refCondition = String.Format(" 1=1 and  [AccounttypeDTO].ClassCode='06' and dcdirection={0} and  AccountDTO.AccountingYear = {1} and AccountDTO.IdMarketingOrgan = {2} ", 
								                "652",
							                    accountantYear, 
							                    curOrgnId);

			// The reference filter takes the colon prefix; the drop-down uses the condition
			// unchanged.
			item.CtrlInfo.RefWhere = ":" + refCondition;
			item.CtrlInfo.DropDownWhere = refCondition;
        }

        #endregion
		
	}
}
