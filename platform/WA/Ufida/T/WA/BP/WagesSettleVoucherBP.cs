using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.AA.FI.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.WA.BE;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.BP
{
    /// <summary>
    /// 薪资结算单 BP: finding, copying, codes, columns, give-out and the voucher's totals on WA_WagesSettleVoucher(_b).
    /// The next voucher, the persons already on a voucher, the next wage period and the detail report's vouchers are read from the account.
    /// The rest of the payroll calculation (item formulas, tax, thresholds, adjustment periods, checks, import/export
    /// files, the annual meta-tax file: no code here says how) is a plain stand-in: each such call is logged and answers the empty value.
    /// </summary>
    public class WagesSettleVoucherBP : BusinessVoucherBpBase<WagesSettleVoucher, WagesSettleVoucherDTO>
    {
        private static T StandIn<T>(string name, T value)
        {
            LogManager.GetLogger(typeof(WagesSettleVoucherBP)).Info("stand-in: " + name + " (payroll calculation not here)");
            return value;
        }

        private static DBSession Session { get { return DBSessionFactory.getDBSession(); } }

        public WagesSettleVoucherDetailDTO GetInstanceDetail() { return new WagesSettleVoucherDetailDTO { DTOStatus = DTOStatus.New }; }

        public UFTable FindVoucherHeadTable(string selectFields, string whereOql) { return Be.FindTable(selectFields, whereOql); }

        public UFTable FindDetailTableForDALREVIK(string fields, string whereOql)
        {
            return new NewDTOPersister().SearchTable(new WagesSettleVoucherDetailDTO(), new OqlCommand(null, whereOql) { OPathStr = fields });
        }

        /// <summary>The code of the voucher of the wage type in the period ("" when none).</summary>
        public string DoHaveVoucher(string strWagesPeriod, string stridWagesType)
        {
            object code = Session.findValue("select code from WA_WagesSettleVoucher where WagesPeriodNew=@p and idWagesType=@t", new SqlParameter("@p", strWagesPeriod), new SqlParameter("@t", stridWagesType));
            return code == null || code is DBNull ? "" : code.ToString();
        }

        public string getCloumnNameByWageType(string strWageType, string strSalaryItemCode)
        {
            object id = Session.findValue("select id from AA_SalaryItem where code=@c", new SqlParameter("@c", strSalaryItemCode));
            return id == null || id is DBNull ? "" : "WI_" + id;
        }

        /// <summary>The salary items of the wage class as the voucher's columns ("WI_1,WI_2").</summary>
        public string GetColumnsStringByWagesType(string wagesTypeCode)
        {
            DataTable t = Session.findDataTable("select w.idSalaryItem from AA_Wage w join AA_WageClass c on w.wageClassId=c.id where c.code=@c", new SqlParameter("@c", wagesTypeCode));
            return string.Join(",", t.Rows.Cast<DataRow>().Select(r => "WI_" + r[0]));
        }

        public List<string> GetColumnsListFromSalaryItem() { return WAVoucher.GetWagesSettleVoucherCloumnName(null); }

        /// <summary>A new voucher of the period from the last one of the wage type (its lines and amounts).</summary>
        public WagesSettleVoucherDTO CopyPreviewWagesSettleVoucher(string idWagesType, string wagesPeriod)
        {
            object id = Session.findValue("select max(id) from WA_WagesSettleVoucher where idWagesType=@t", new SqlParameter("@t", idWagesType));
            if (id == null || id is DBNull) return null;
            WagesSettleVoucherDTO copy = Copy((WagesSettleVoucherDTO)new NewDTOPersister().SearchByID(new WagesSettleVoucherDTO(), id, new OqlCommand { StandardLevel = 2, IncludeDetail = true }));
            foreach (WagesSettleVoucherDetailDTO d in copy.Details) { d.ID = null; d.DTOStatus = DTOStatus.New; }
            copy.WagesPeriodNew = new EnumItem { Id = wagesPeriod };
            int yyyymm;
            if (int.TryParse(Convert.ToString(Session.findValue("select code from eap_enum where enumType='WA_WagePeriod' and id=@p", new SqlParameter("@p", wagesPeriod))), out yyyymm)) { copy.WagesYear = yyyymm / 100; copy.WagesMonth = yyyymm % 100; }
            copy.Code = GetVoucherCodeByWagesPeriod(wagesPeriod, "", null);
            copy.Auditor = null;
            copy.VoucherState = null;
            copy.IsGiveOut = null;
            return copy;
        }

        /// <summary>The old code, else the period followed by the voucher's number in it (001, 002 ...).</summary>
        public string GetVoucherCodeByWagesPeriod(string wagesPeriod, string oldCode, string voucherID)
        {
            if (!string.IsNullOrEmpty(oldCode)) return oldCode;
            int count = Convert.ToInt32(Session.findValue("select count(*) from WA_WagesSettleVoucher where WagesPeriodNew=@p", new SqlParameter("@p", wagesPeriod)));
            return wagesPeriod + (count + 1).ToString("000");
        }

        /// <summary>Gives out the voucher's wages: state 56371 (given out, as the payslip query reads it), who and when.</summary>
        public WagesSettleVoucherDTO GiveOut(WagesSettleVoucherDTO dto)
        {
            dto.IsGiveOut = new EnumItem { Id = "56371" };
            dto.GiveOuter = UserInfo.UserName;
            dto.GiveOutDate = DateTime.Now;
            Be.Update(dto);
            return dto;
        }

        public WagesSettleVoucherDTO UnGiveOut(WagesSettleVoucherDTO dto)
        {
            dto.IsGiveOut = null;
            dto.GiveOuter = null;
            Be.Update(dto);
            return dto;
        }

        public void CheckAudit(WagesSettleVoucherDTO dto) { Audit(dto); }

        public UFTable GetYearData(string sYear)
        {
            int year;
            int.TryParse(sYear, out year);
            return Be.FindTable("ID,Code,WagesYear,WagesMonth,ShouldGiveOutTotal,ActualGiveOutTotal", "WagesSettleVoucherDTO.WagesYear=" + year);
        }

        /// <summary>
        /// 重新计算：单据的应发合计、实发合计是其各行工资项 010150（应发合计）、010195（实发合计）之和（手机工资条的合计也按这两项求和）；
        /// 算完答 ""。
        /// </summary>
        public string ReCalculate(string voucherID)
        {
            List<string> sums = new List<string>();
            string should = getCloumnNameByWageType(null, "010150"), actual = getCloumnNameByWageType(null, "010195");
            if (should != "") sums.Add("ShouldGiveOutTotal=(select sum(" + should + ") from WA_WagesSettleVoucher_b where idWagesSettleVoucherDTO=@id)");
            if (actual != "") sums.Add("ActualGiveOutTotal=(select sum(" + actual + ") from WA_WagesSettleVoucher_b where idWagesSettleVoucherDTO=@id)");
            if (sums.Count > 0) Session.executeNonQuery("update WA_WagesSettleVoucher set " + string.Join(",", sums) + " where id=@id", new SqlParameter("@id", voucherID));
            return "";
        }

        /// <summary>The persons of the list (ids, comma separated) already on a voucher of the wage type (id) in the wage period (id), in the list's order.</summary>
        public string GetExistPersonID(string wageType, string wagePeriod, string strPersonID)
        {
            DataTable t = Session.findDataTable("select distinct b.idPerson from WA_WagesSettleVoucher_b b join WA_WagesSettleVoucher v on v.id=b.idWagesSettleVoucherDTO where v.idWagesType=@t and v.WagesPeriodNew=@p", new SqlParameter("@t", wageType), new SqlParameter("@p", wagePeriod));
            HashSet<string> on = new HashSet<string>(t.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
            return string.Join(",", (strPersonID ?? "").Split(',').Select(id => id.Trim()).Where(on.Contains));
        }

        /// <summary>判断是否有下一期单据: whether a voucher of the voucher's wage type stands in a later wage period (WA_WagePeriod's yyyymm code).</summary>
        public bool AjdustHaveNextVoucher(string voucherID)
        {
            return Convert.ToInt32(Session.findValue("select count(*) from WA_WagesSettleVoucher v join eap_enum p on p.id=v.WagesPeriodNew, WA_WagesSettleVoucher n join eap_enum np on np.id=n.WagesPeriodNew where v.id=@id and n.idWagesType=v.idWagesType and np.code>p.code", new SqlParameter("@id", voucherID))) > 0;
        }

        /// <summary>The wage period (WA_WagePeriod) after the given one (id); null after the account's last. Type is not used: no code says what it selects.</summary>
        public EnumItem GetNewPeriod(string wagesPeriod, string Type)
        {
            DataTable t = Session.findDataTable("select top 1 n.id,n.code,n.name from eap_enum n join eap_enum p on p.enumType=n.enumType and p.code<n.code where p.enumType='WA_WagePeriod' and p.id=@p order by n.code", new SqlParameter("@p", wagesPeriod));
            return t.Rows.Count == 0 ? null : new EnumItem { Id = Convert.ToString(t.Rows[0]["id"]), Code = Convert.ToString(t.Rows[0]["code"]), Name = Convert.ToString(t.Rows[0]["name"]) };
        }

        /// <summary>报表打印: the vouchers of the wage type (id) whose wage period lies between the two (ids, by their yyyymm codes), with their lines; only the lines of the persons named (ids), all when none.</summary>
        public List<WagesSettleVoucherDTO> GetPrintDTOByWagesSettleDetailRpt(string wagesType, string wagesPeriodStart, string wagesPeriodEnd, List<string> idPersons)
        {
            DataTable t = Session.findDataTable("select v.id from WA_WagesSettleVoucher v join eap_enum p on p.id=v.WagesPeriodNew, eap_enum s, eap_enum e where v.idWagesType=@t and s.id=@s and e.id=@e and p.code between s.code and e.code order by p.code, v.id", new SqlParameter("@t", wagesType), new SqlParameter("@s", wagesPeriodStart), new SqlParameter("@e", wagesPeriodEnd));
            List<WagesSettleVoucherDTO> list = t.Rows.Cast<DataRow>().Select(r => (WagesSettleVoucherDTO)new NewDTOPersister().SearchByID(new WagesSettleVoucherDTO(), r[0], new OqlCommand { StandardLevel = 2, IncludeDetail = true })).ToList();
            if (idPersons != null && idPersons.Count > 0)
                foreach (WagesSettleVoucherDTO v in list) v.Details = v.Details.Where(d => idPersons.Contains(Convert.ToString(d.IdPerson))).ToList();
            return list;
        }

        #region 薪资计算（plain stand-in）
        public WagesSettleVoucherDTO SyncDtoProperty(WagesSettleVoucherDTO dto) { return StandIn("SyncDtoProperty", dto); }
        public bool ModifyWagesItem(string operation, SalaryItemDTO itemDTO) { return StandIn("ModifyWagesItem", false); }
        public bool CheckIsNeedAutoCheck(WagesSettleVoucherDTO dto) { return StandIn("CheckIsNeedAutoCheck", false); }
        public Dictionary<string, object> GetIsAllYearTaxThresholdDictionary(string wagePeriod, string idPerson) { return StandIn("GetIsAllYearTaxThresholdDictionary", new Dictionary<string, object>()); }
        public Dictionary<string, object> GetDefaultValueDictionaryByPerson(string voucherID, string wagePeriod, string idPerson) { return StandIn("GetDefaultValueDictionaryByPerson", new Dictionary<string, object>()); }
        public int AutoCheckIsAllYearTaxThreshold(WagesSettleVoucherDTO dto) { return StandIn("AutoCheckIsAllYearTaxThreshold", 0); }
        public bool CheckIsYearType(string idWagesType) { return StandIn("CheckIsYearType", false); }
        public bool CheckIsCalculateTaxationType(string idWagesType) { return StandIn("CheckIsCalculateTaxationType", false); }
        public bool ModifyColumsetIsVisible(string operate, int wageItemID) { return StandIn("ModifyColumsetIsVisible", false); }
        public string GetReadOnlyColumnsStringByWagesType(string wagesTypeCode) { return StandIn("GetReadOnlyColumnsStringByWagesType", ""); }
        public string GetCanModifyColumnsStringByWagesType(string wagesTypeID) { return StandIn("GetCanModifyColumnsStringByWagesType", ""); }
        public string CheckIsCanCalculate(WagesSettleVoucherDTO dto) { return StandIn("CheckIsCanCalculate", ""); }
        public string CheckData(string voucherID) { return StandIn("CheckData", ""); }
        public string CheckDataErr(string voucherID) { return StandIn("CheckDataErr", ""); }
        public int CompareWagesPeriodAndWAStartPeriod(string wagesPeriod) { return StandIn("CompareWagesPeriodAndWAStartPeriod", 0); }
        public bool AdjustVoucherOnly(string voucherID, string idWagesType, string wagesPeriod) { return StandIn("AdjustVoucherOnly", false); }
        public bool AdjustHavePreviewVoucher(string voucherID, string idWagesType, string wagesPeriod) { return StandIn("AdjustHavePreviewVoucher", false); }
        public bool AdjustIsStartPeriod(string wagesPeriod) { return StandIn("AdjustIsStartPeriod", false); }
        public WagesSettleVoucherDTO GetNewVoucherByDraft(WagesSettleVoucherDTO dto) { return StandIn("GetNewVoucherByDraft", dto); }
        public string VoucherCanUnAudit(string voucherID) { return StandIn("VoucherCanUnAudit", ""); }
        public IList CheckMachineImport(WagesSettleVoucherDTO oldWagesSettleVoucherDTO, IList importDTO) { return StandIn("CheckMachineImport", importDTO); }
        public IList GetImorptFile(string fileFullName, ref string fieldetype) { return StandIn("GetImorptFile", new ArrayList()); }
        public string SaveFileByFailLog(string filetype, OperateLogs faillog) { return StandIn("SaveFileByFailLog", ""); }
        public bool IsNeedAddNewYearPeriod(string wagesTypeID, string voucherDate, string wagesPeriodID) { return StandIn("IsNeedAddNewYearPeriod", false); }
        public IList ExportWageSettleVoucher(IList list) { return StandIn("ExportWageSettleVoucher", list); }
        public string GenerateMetaTax(string fileName, string iYear) { return StandIn("GenerateMetaTax", ""); }
        #endregion
    }
}
