/*
 * Declares the service contracts of the salary module: module options, the wage settlement
 * voucher, initial wages, the tax rate table and the mobile payslip service. Three of the
 * contracts extend IBusinessVoucherService, each with its own DTO type, so an implementer provides
 * the shared voucher operations for that DTO besides the members listed here. The contracts hold
 * no state of their own. Their members pass plain strings, DTOs, UFTable results and untyped
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.AA.FI.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.Interface
{
    /// <summary>薪资管理选项</summary>
    public interface IWAOption
    {
        /// <summary>
        /// Takes a system id and an option name and returns the option as a string, so callers
        /// convert numbers or flags themselves.
        /// </summary>
        string GetAccInfo(string sysId, string name);
        /// <summary>
        /// Returns a full DateTime rather than a period string, so callers compare dates directly.
        /// </summary>
        DateTime GetSystemBeginDateTime();
    }

    /// <summary>薪资结算单（055 WagesSettleVoucherService）</summary>
    public interface IWagesSettleVoucher : IBusinessVoucherService<WagesSettleVoucherDTO>
    {
        WagesSettleVoucherDTO FindLastedWagesSettleVoucher(string idWagesType);
        WagesSettleVoucherDTO CopyPreviewWagesSettleVoucher(string idWagesType, string wagesPeriod);
        /// <summary>
        /// Both arguments are strings, and the answer comes back as a string rather than a bool.
        /// </summary>
        string DoHaveVoucher(string strWagesPeriod, string stridWagesType);
        string GetVoucherCodeByWagesPeriod(string wagesPeriod, string oldCode, string voucherID);
        /// <summary>
        /// Takes the select list and the where condition as raw strings and returns a UFTable
        /// rather than DTOs.
        /// </summary>
        UFTable FindVoucherHeadTable(string selectFields, string whereOql);
        string ReCalculate(string voucherID);
        WagesSettleVoucherDTO GiveOut(WagesSettleVoucherDTO dto);
        WagesSettleVoucherDTO UnGiveOut(WagesSettleVoucherDTO dto);
        string GetWageSpecialADType();
        WagesSettleVoucherDetailDTO GetInstanceDetail();
        string getCloumnNameByWageType(string strWageType, string strSalaryItemCode);
        UFTable FindDetailTableForDALREVIK(string fields, string whereOql);
        WagesSettleVoucherDTO SyncDtoProperty(WagesSettleVoucherDTO dto);
        UFTable FindTableForVoucherCopy();
        bool ModifyWagesItem(String operation, SalaryItemDTO itemDTO);
        bool CheckIsNeedAutoCheck(WagesSettleVoucherDTO dto);
        /// <summary>
        /// Both dictionaries map strings to object values, so callers must cast each value they
        /// read; the wage period and person select the values.
        /// </summary>
        Dictionary<string, object> GetIsAllYearTaxThresholdDictionary(string wagePeriod, string idPerson);
        Dictionary<string, object> GetDefaultValueDictionaryByPerson(string voucherID, string wagePeriod, string idPerson);
        /// <summary>
        /// Takes the whole voucher DTO and returns an int, not a bool as its sibling check methods
        /// do.
        /// </summary>
        int AutoCheckIsAllYearTaxThreshold(WagesSettleVoucherDTO dto);
        bool CheckIsYearType(string idWagesType);
        bool CheckIsCalculateTaxationType(string idWagesType);
        bool ModifyColumsetIsVisible(string operate, int wageItemID);
        string GetColumnsStringByWagesType(string wagesTypeCode);
        string GetReadOnlyColumnsStringByWagesType(string wagesTypeCode);
        List<string> GetColumnsListFromSalaryItem();
        string GetExistPersonID(string wageType, string wagePeriod, string strPersonID);
        string CheckIsCanCalculate(WagesSettleVoucherDTO dto);
        string CheckData(string voucherID);
        string CheckDataErr(string voucherID);
        int CompareWagesPeriodAndWAStartPeriod(string wagesPeriod);
        bool AdjustVoucherOnly(string voucherID, string idWagesType, string wagesPeriod);
        bool AdjustHavePreviewVoucher(string voucherID, string idWagesType, string wagesPeriod);
        bool AdjustIsStartPeriod(string wagesPeriod);
        bool AjdustHaveNextVoucher(string voucherID);
        WagesSettleVoucherDTO GetNewVoucherByDraft(WagesSettleVoucherDTO dto);
        string VoucherCanUnAudit(string voucherID);
        /// <summary>
        /// Takes the current voucher and the imported rows as an untyped IList, and returns an
        /// untyped IList, so element types are agreed outside this signature.
        /// </summary>
        IList CheckMachineImport(WagesSettleVoucherDTO oldWagesSettleVoucherDTO, IList importDTO);
        /// <summary>
        /// fieldetype is passed by ref: the caller's variable goes in and may come back changed, so
        /// it must be assigned before the call.
        /// </summary>
        IList GetImorptFile(string fileFullName, ref string fieldetype);
        string SaveFileByFailLog(string filetype, OperateLogs faillog);
        bool IsNeedAddNewYearPeriod(string wagesTypeID, string voucherDate, string wagesPeriodID);
        string GetCanModifyColumnsStringByWagesType(string wagesTypeID);
        IList ExportWageSettleVoucher(IList list);
        string GenerateMetaTax(string fileName, string iYear);
        UFTable GetYearData(string sYear);
        EnumItem GetNewPeriod(string wagesPeriod, string Type);
        /// <summary>
        /// Takes a period range and a list of person ids and returns one DTO list for printing.
        /// </summary>
        List<WagesSettleVoucherDTO> GetPrintDTOByWagesSettleDetailRpt(String wagesType, String wagesPeriodStart, String wagesPeriodEnd, List<String> idPersons);
        void CheckAuditForDALREVIK(WagesSettleVoucherDTO dto);
        List<string> GetWagesSettleVoucherCloumnName(string where);
    }

    /// <summary>期初工资（055 InitialWageService）</summary>
    public interface IInitialWage : IBusinessVoucherService<InitialWageHeadDTO>
    {
        /// <summary>
        /// Declared here besides the voucher operations inherited from IBusinessVoucherService.
        /// </summary>
        void Save(InitialWageHeadDTO dto);
        InitialWageHeadDTO FindByIdWithOutDetail(object id);
        /// <summary>
        /// Paged query: currentIdex and pazeSize pick the page, and totalCount and totalPage come
        /// back through out parameters, which an implementation must assign before returning.
        /// </summary>
        UFTable GetInitialWage(int currentIdex, int pazeSize, string whereSql, string selectField, string aggregateFields, out int totalCount, out int totalPage);
        bool ExistBackVoucher();
        void UpdateForImportExport(InitialWageHeadDTO dto);
        /// <summary>
        /// Returns one head DTO and also the row count through the out parameter; standandLevel is
        /// passed as a plain int.
        /// </summary>
        InitialWageHeadDTO FindLast(out int totalCount, InitialWageHeadDTO dto, string whereOql, int standandLevel);
        UFTable FindDetailTable(string sql);
        void OADeleteDetails(InitialWageHeadDTO dto, string detailName);
        string GetAuthInitialWage();
        string CheckData();
        string CheckSavePre(List<InitialWageDTO> dto);
    }

    /// <summary>税率表（055 TaxRateService）</summary>
    public interface ITaxRate : IBusinessVoucherService<TaxRateDTO>
    {
        /// <summary>
        /// Takes a CloudTaxRateDTO as its only input.
        /// </summary>
        void SetDefaultTaxRate(CloudTaxRateDTO cloudTax);
        void RegisterFunction();
    }

    /// <summary>微信/移动端工资条（055 MBWeiXinService）</summary>
    public interface IMBWeiXinService
    {
        /// <summary>
        /// Returns plain object. The other members take at most one string Param and return
        /// MbWinXinResponseEntity, so any arguments they need travel packed in that single string.
        /// </summary>
        object GetWageIsNeedPwd();
        MbWinXinResponseEntity GetWXShowPageType();
        MbWinXinResponseEntity GetUsableYear();
        MbWinXinResponseEntity ModifyWagePwd(string Param);
        MbWinXinResponseEntity CheckWagePwd(string Param);
        MbWinXinResponseEntity SetWageQueryConfig(string Param);
        MbWinXinResponseEntity SetWagePwd(string Param);
        MbWinXinResponseEntity QueryWageAbstract(string Param);
        MbWinXinResponseEntity QueryWageDetail(string Param);
        MbWinXinResponseEntity QueryWageAllDetail(string Param);
        MbWinXinResponseEntity SenMobileCode(string Param);
        MbWinXinResponseEntity VerifyMobileCode(string Param);
    }
}
