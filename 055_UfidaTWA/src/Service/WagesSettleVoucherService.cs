/*
 * Exposes wage settlement voucher operations and also acts as an IToBeAudit provider for the
 * pending-audit list. Most methods forward straight to the WagesSettleVoucherBP in base.Bp. A few
 * do work here: Execute assembles SQL text, and FindLastedWagesSettleVoucher and
 * FindTableForVoucherCopy compose filter strings that they hand to Bp. GetWageSpecialADType reads
 * an option through the iop field, and GetWagesSettleVoucherCloumnName calls WAVoucher statically.
 * Apart from iop, the class keeps no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

using Ufida.T.BAP.Base;
using Ufida.T.WA.DTO;
using Ufida.T.AA.FI.DTO;
using Ufida.T.WA.BE;
using Ufida.T.WA.BP;
using Ufida.T.WA.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.PRT.Interface;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.DataAuth;
using Lanmeria.TP.EAP.Cloud.Interface;

namespace Ufida.T.WA.Service
{
    /// <summary>
    /// The IToBeAudit implementation lets this voucher type appear in a shared to-be-audited list
    /// through Execute.
    /// </summary>
    public class WagesSettleVoucherService : BusinessVoucherServiceBase<WagesSettleVoucherBP, WagesSettleVoucherDTO>, IWagesSettleVoucher, IToBeAudit
    {
        /// <summary>
        /// Resolved through ServiceFactory when each instance is constructed. Only
        /// GetWageSpecialADType reads it.
        /// </summary>
        private IWAOption iop = ServiceFactory.getService<IWAOption>();

        /// <summary>
        /// Only builds the query text and stores it in DataRecordSql; no database call is made
        /// here. The caller's ToBeAuditName is embedded both as a column value and in the join
        /// condition.
        /// </summary>
        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            ToBeAuditResult r = new ToBeAuditResult();
            var busiCode = c.ToBeAuditName;
            // Doubles each single quote so the value stays inside the quoted SQL literals it is
            // pasted into. For example, O'X becomes O''X. A null name becomes an empty string.
            var busiCodeLiteral = (busiCode ?? string.Empty).Replace("'", "''");
            var sql = "select [WagesSettleVoucherDTO].id as ID,VoucherType.name as VoucherTypeName,BusiType.name as busitypename,";
            // DepartmentName and PartnerName are selected as null, so the row still has those
            // columns even though the voucher has no such data. The requesturl literal ends at
            // voucherID= and holds no ID value in the SQL.
            sql += "[WagesSettleVoucherDTO].Code as Code,[WagesSettleVoucherDTO].VoucherDate as VoucherDate,null as DepartmentName,null as PartnerName,[WagesSettleVoucherDTO].maker as MakerName,'BAPView/Voucher.aspx?cId=" + busiCodeLiteral + "_edit&sysId=ARAP&mId=" + busiCodeLiteral + "&pId=voucherView&voucherID=' as requesturl,'" + busiCodeLiteral + "' as BusiCode";
            // BusiType is read from AA_AssetClass using the voucher's idWagesType. VoucherType is
            // matched only on its Code equalling the business code, so every row gets the same
            // voucher type name. Both are left joins, so vouchers without a match still appear
            // with null names.
            var from = " from WA_WagesSettleVoucher as WagesSettleVoucherDTO left join AA_AssetClass as BusiType on BusiType.id = WagesSettleVoucherDTO.idWagesType left join SM_VoucherType as VoucherType on VoucherType.Code = '" + busiCodeLiteral + "'";
            // A voucher counts as waiting for audit when auditor is null or empty. That test is
            // ANDed with the data-permission clause built for module WA, object WA08 and action
            // findPage.
            var where = " where (WagesSettleVoucherDTO.auditor is Null or WagesSettleVoucherDTO.auditor='') and " + new DataAuthSqlBuilder().GetDataAuthSql("WA", "WA08", "findPage");
            IToBeAuditForBAP api = ServiceFactory.getService<IToBeAuditForBAP>();
            // The workflow fragment is appended unchanged after the where clause. It receives the
            // raw busiCode, not the quote-doubled copy.
            r.DataRecordSql = sql + from + where + api.GetWorkFlowAddtionalSql(busiCode, "WA_WagesSettleVoucher");
            return r;
        }

        public WagesSettleVoucherDetailDTO GetInstanceDetail()
        {
            return base.Bp.GetInstanceDetail();
        }

        public UFTable FindVoucherHeadTable(string selectFields, string whereOql)
        {
            return base.Bp.FindVoucherHeadTable(selectFields, whereOql);
        }

        public string DoHaveVoucher(string strWagesPeriod, string stridWagesType)
        {
            return base.Bp.DoHaveVoucher(strWagesPeriod, stridWagesType);
        }

        public string getCloumnNameByWageType(string strWageType, string strSalaryItemCode)
        {
            return base.Bp.getCloumnNameByWageType(strWageType, strSalaryItemCode);
        }

        public UFTable FindDetailTableForDALREVIK(string fields, string whereOql)
        {
            return base.Bp.FindDetailTableForDALREVIK(fields, whereOql);
        }

        public WagesSettleVoucherDTO SyncDtoProperty(WagesSettleVoucherDTO dto)
        {
            return base.Bp.SyncDtoProperty(dto);
        }

        public UFTable FindTableForVoucherCopy()
        {
            // The 1=1 filter selects every voucher row. Code is read twice so the second copy can
            // serve as Name.
            return Bp.FindTable("ID,Code,Code As Name ", "1=1");
        }

        public WagesSettleVoucherDTO FindLastedWagesSettleVoucher(string idWagesType)
        {
            int totalCount = 0;
            int wagesTypeId;
            // The TryParse result is ignored. Text that is not a number leaves wagesTypeId at 0,
            // so the query then looks for wage type 0.
            int.TryParse(idWagesType, out wagesTypeId);
            WagesSettleVoucherDTO dtoWhere = new WagesSettleVoucherDTO();
            // For idWagesType "12", the filter becomes: WagesSettleVoucherDTO.ID in(select max(id)
            // from WA_WagesSettleVoucher where idWagesType = 12) and
            // WagesSettleVoucherDTO.idWagesType = 12. This picks the voucher with the highest id
            // of that type. The empty dtoWhere adds no conditions, 3 is passed as the level
            // argument, and the count written to totalCount is discarded.
            return Bp.FindLast(out totalCount,dtoWhere, " WagesSettleVoucherDTO.ID in" + "(" + "select max(id) from WA_WagesSettleVoucher where idWagesType = " + wagesTypeId + ")" + " and WagesSettleVoucherDTO.idWagesType = " + wagesTypeId, 3);
        }

        public WagesSettleVoucherDTO CopyPreviewWagesSettleVoucher(string idWagesType,string wagesPeriod)
        {
            return base.Bp.CopyPreviewWagesSettleVoucher(idWagesType, wagesPeriod);
        }

        public bool ModifyWagesItem(String operation, SalaryItemDTO itemDTO)
        {
            return base.Bp.ModifyWagesItem(operation, itemDTO);
        }

        public bool CheckIsNeedAutoCheck(WagesSettleVoucherDTO dto)
        {
            return base.Bp.CheckIsNeedAutoCheck(dto);
        }

        public Dictionary<string,object> GetIsAllYearTaxThresholdDictionary(string wagePeriod, string idPerson)
        {
            return base.Bp.GetIsAllYearTaxThresholdDictionary(wagePeriod, idPerson);
        }

        public Dictionary<string,object> GetDefaultValueDictionaryByPerson(string voucherID,string wagePeriod,string idPerson)
        {
            return base.Bp.GetDefaultValueDictionaryByPerson(voucherID, wagePeriod, idPerson);
        }

        public int AutoCheckIsAllYearTaxThreshold(WagesSettleVoucherDTO dto)
        {
            return base.Bp.AutoCheckIsAllYearTaxThreshold(dto);
        }

        public bool CheckIsYearType(string idWagesType) {
            return base.Bp.CheckIsYearType(idWagesType);
        }

        public bool CheckIsCalculateTaxationType(string idWagesType)
        {
            return base.Bp.CheckIsCalculateTaxationType(idWagesType);
        }

        public bool ModifyColumsetIsVisible(string operate, int wageItemID)
        {
            return base.Bp.ModifyColumsetIsVisible(operate,wageItemID);
        }

        public string GetColumnsStringByWagesType(string wagesTypeCode)
        {
            return base.Bp.GetColumnsStringByWagesType(wagesTypeCode);
        }

        public string GetReadOnlyColumnsStringByWagesType(string wagesTypeCode)
        {
            return base.Bp.GetReadOnlyColumnsStringByWagesType(wagesTypeCode);
        }

        public List<string> GetColumnsListFromSalaryItem() 
        {
            return base.Bp.GetColumnsListFromSalaryItem();
        }

        public string GetExistPersonID(string wageType,string wagePeriod,string strPersonID)
        {
            return base.Bp.GetExistPersonID(wageType, wagePeriod, strPersonID);
        }

        /// <summary>
        /// 获取薪酬发放方式 特殊处理获取结果 专项扣除明细表是否录入到个税信息中
        /// </summary>
        /// <returns></returns>
        public string GetWageSpecialADType()
        {
            // Unlike the other members, this does not use Bp. It returns the stored option value
            // for module WA under the key WageSpecialADType.
            return iop.GetAccInfo("WA", "WageSpecialADType");
        }
        /// <summary>
        /// 重新计算（重算个税调用重算计算逻辑，减少冗余代码）
        /// </summary>
        /// <param name="voucherID">单据ID</param>
        public string ReCalculate(string voucherID)
        {
            return base.Bp.ReCalculate(voucherID);
        }

        public string CheckIsCanCalculate(WagesSettleVoucherDTO dto)
        {
            return base.Bp.CheckIsCanCalculate(dto);
        }

        public string CheckData(string voucherID)
        {
            return base.Bp.CheckData(voucherID);
        }

        public string CheckDataErr(string voucherID)
        {
            return base.Bp.CheckDataErr(voucherID);
        }

        /// <summary>
        /// 根据会计年度获取起始月
        /// </summary>
        /// <param name="wagesPeriod">会计年度</param>
        /// <returns></returns>
        public int CompareWagesPeriodAndWAStartPeriod(string wagesPeriod)
        {
            return base.Bp.CompareWagesPeriodAndWAStartPeriod(wagesPeriod);
        }

        /// <summary>
        /// 判断调整期计算时，该会计月是否调整期单据，不是调整期单据就是预览单据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="idWagesType"></param>
        /// <param name="wagesPeriod"></param>
        /// <returns></returns>
        public bool AdjustVoucherOnly(string voucherID,string idWagesType,string wagesPeriod)
        {
            return base.Bp.AdjustVoucherOnly(voucherID, idWagesType, wagesPeriod);
        }

        /// <summary>
        /// 判断调整期计算时，该会计期已经存在预览单据的状态下，是否还能生成调整期单据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="idWagesType"></param>
        /// <param name="wagesPeriod"></param>
        /// <returns></returns>
        public bool AdjustHavePreviewVoucher(string voucherID,string idWagesType,string wagesPeriod)
        {
            return base.Bp.AdjustHavePreviewVoucher(voucherID, idWagesType, wagesPeriod);
        }

        /// <summary>
        /// 判断一个会计月是否是调整期
        /// </summary>
        /// <param name="wagesPeriod"></param>
        /// <returns></returns>
        public bool AdjustIsStartPeriod(string wagesPeriod)
        {
            return base.Bp.AdjustIsStartPeriod(wagesPeriod);
        }

        /// <summary>
        ///     判断是否有下一期单据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <returns></returns>
        public bool AjdustHaveNextVoucher(string voucherID)
        {
            return base.Bp.AjdustHaveNextVoucher(voucherID);
        }

        /// <summary>
        /// 与草稿单据比较，产生最新的单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public WagesSettleVoucherDTO GetNewVoucherByDraft(WagesSettleVoucherDTO dto)
        {
            return base.Bp.GetNewVoucherByDraft(dto);
        }

        public string VoucherCanUnAudit(string voucherID)
        {
            return base.Bp.VoucherCanUnAudit(voucherID);
        }

        public IList CheckMachineImport(WagesSettleVoucherDTO oldWagesSettleVoucherDTO, IList importDTO) 
        {
            // The old voucher and the imported rows go to the BP together, which returns the list
            // produced by its check.
            return base .Bp.CheckMachineImport (oldWagesSettleVoucherDTO,importDTO);
        }

        public IList GetImorptFile(string fileFullName, ref string fieldetype)
        {
            // fieldetype is passed by ref, so the BP can change the caller's variable as well as
            // returning the rows read from the file.
            return base.Bp.GetImorptFile(fileFullName,ref  fieldetype); 
        }

        public string SaveFileByFailLog(string filetype, OperateLogs faillog)
        {
            return base.Bp.SaveFileByFailLog(filetype, faillog);
        }

        /// <summary>
        /// 生成符合流水号规则的单据编号
        /// </summary>
        /// <param name="wagesPeriod">会计周期</param>
        /// <param name="oldCode">原来的编码，新增的话传"",调整的话编码要比对</param>
        /// <returns></returns>
        public string GetVoucherCodeByWagesPeriod(string wagesPeriod, string oldCode, string voucherID)
        {
            // All three values, including voucherID, are passed on. Any comparison with oldCode
            // happens in the BP.
            return base.Bp.GetVoucherCodeByWagesPeriod(wagesPeriod, oldCode, voucherID);
        }

        /// <summary>
        /// 发放薪酬并进行赞同的回写操作
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public WagesSettleVoucherDTO GiveOut(WagesSettleVoucherDTO dto)
        {
            // GiveOut and UnGiveOut each return the DTO the BP gives back, which callers should
            // use in place of the one they passed in.
            return base.Bp.GiveOut(dto);
        }

        public WagesSettleVoucherDTO UnGiveOut(WagesSettleVoucherDTO dto)
        {
            return base.Bp.UnGiveOut(dto);
        }

        public bool IsNeedAddNewYearPeriod(string wagesTypeID, string voucherDate, string wagesPeriodID)
        {
            return base.Bp.IsNeedAddNewYearPeriod(wagesTypeID, voucherDate, wagesPeriodID);
        }
        /// <summary>
        /// 根据薪酬类别获取可修改列
        /// </summary>
        /// <param name="wagesTypeID"></param>
        /// <returns></returns>
        public string GetCanModifyColumnsStringByWagesType(string wagesTypeID)
        {
            return base.Bp.GetCanModifyColumnsStringByWagesType(wagesTypeID);
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public IList ExportWageSettleVoucher(IList list)
        {
            return base.Bp.ExportWageSettleVoucher(list);
        }

        #region 年度汇算
        
        /// <summary>
        /// 生成汇算xml文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="iYear"></param>
        public string GenerateMetaTax(string fileName, string iYear)
        {
            return Bp.GenerateMetaTax(fileName, iYear);
        }

        /// <summary>
        /// 年度汇算列表
        /// </summary>
        /// <param name="sYear"></param>
        /// <returns></returns>
        public UFTable GetYearData(string sYear)
        {
            return base.Bp.GetYearData(sYear);
        }
        public EnumItem GetNewPeriod(string wagesPeriod, string Type)
        {
            return base.Bp.GetNewPeriod(wagesPeriod, Type);
        }

        #endregion
        /// <summary>
        /// 报表打印（获取这个薪酬类别下这一会计年度的所有薪酬单据）
        /// </summary>
        /// <param name="wagesType"></param>
        /// <param name="wagesPeriodStart"></param>
        /// <param name="wagesPeriodEnd"></param>
        /// <param name="idPersons"></param>
        /// <returns></returns>
        public List<WagesSettleVoucherDTO> GetPrintDTOByWagesSettleDetailRpt (String wagesType,
            String wagesPeriodStart,
            String wagesPeriodEnd,
            List<String> idPersons)
        {
            // The period range and person IDs are passed unchanged. Any filtering by them is done
            // in the BP.
            return base.Bp.GetPrintDTOByWagesSettleDetailRpt (wagesType, wagesPeriodStart,
                wagesPeriodEnd, idPersons);
        }

        /// <summary>
        /// 审核方法（工作圈使用）
        /// </summary>
        /// <param name="dto"></param>
        public void CheckAuditForDALREVIK(WagesSettleVoucherDTO dto)
        {
            // The public name differs from the BP method it uses; this forwards to CheckAudit.
            base.Bp.CheckAudit(dto);
        }

        public List<string> GetWagesSettleVoucherCloumnName(string where)
        {
            // Answered by a static WAVoucher call rather than through Bp, with the where text
            // passed on unchanged.
            return WAVoucher.GetWagesSettleVoucherCloumnName(where);
        }
    }
}
