/*
 * Three service classes expose reconciliation operations by passing each call, with its arguments
 * unchanged, to the Bp object that BusinessEntityServiceBase supplies for the BP type named in the
 * class's generic arguments. IRInteReconciliationService covers listing, ticking and unticking,
 * and voucher generation. IRReconciliationSchemeService looks up a scheme by code, and the
 * settlement-info service reads and saves default settlement settings. None of them keeps state of
 * its own, so any rule on order or input lies in the BP classes.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.IR.BP;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;

namespace Ufida.T.IR.BizService
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>智能对账：对账列表、勾对、取消勾对、生单（交给 IRInteReconciliationBP）</summary>
    public class IRInteReconciliationService : BusinessEntityServiceBase<IRInteReconciliationBP, IRBankFlowOppVoucherDTO>, IIRInteReconciliationService
    {
        /// <summary>
        /// Both tables are assigned only by the BP call, so whatever the BP leaves in them is what
        /// the caller receives.
        /// </summary>
        public void FindCheckAccountTable(out UFTable oppVoucher, out UFTable tcVoucher) { Bp.FindCheckAccountTable(out oppVoucher, out tcVoucher); }

        public void FindRecoVoucherDtos(out List<DTO> oppVoucherDtos, out List<DTO> tcVoucherDtos) { Bp.FindRecoVoucherDtos(out oppVoucherDtos, out tcVoucherDtos); }

        public void AutoTick() { Bp.AutoTick(); }

        /// <summary>
        /// The voucher IDs arrive as single strings, not lists; any splitting or parsing of them
        /// happens in the BP.
        /// </summary>
        public void HandTick(string oppVoucherIDs, string tcVoucherIDs) { Bp.HandTick(oppVoucherIDs, tcVoucherIDs); }

        /// <summary>
        /// Unlike HandTick, unticking also takes a scheme code, which is passed through with the
        /// two ID strings.
        /// </summary>
        public void UnTick(string schemeCode, string oppVoucherIDs, string tcVoucherIDs) { Bp.UnTick(schemeCode, oppVoucherIDs, tcVoucherIDs); }

        /// <summary>
        /// The settlement-style map and the returned dictionary go through as the BP takes and
        /// builds them.
        /// </summary>
        public Dictionary<string, int> BatchGenVoucher(string schemeCode, Dictionary<int, int> dicSettleStyle) { return Bp.BatchGenVoucher(schemeCode, dicSettleStyle); }

        /// <summary>
        /// This is the one member that does not go through Bp: it builds a new CreateVoucherBase on
        /// each call and runs ReconciliationDocument on the given DTO list and scheme.
        /// </summary>
        public Dictionary<string, int> testReconciliationDocument(List<DTO> dtoList, IRReconciliationSchemeDTO schemeDTO) { return new CreateVoucherBase().ReconciliationDocument(dtoList, schemeDTO); }

        public string GetViewSetCodeFromSchemeCode(string schemeCode) { return Bp.GetViewSetCodeFromSchemeCode(schemeCode); }

        /// <summary>
        /// All three strings go to the BP; which of the two grids is meant is decided there from
        /// oppOrTc.
        /// </summary>
        public string GetGridTitleByGridName(string oppGridName, string tcGridName, string oppOrTc) { return Bp.GetGridTitleByGridName(oppGridName, tcGridName, oppOrTc); }

        public string GetVoucherAmountFieldByGridNames(string oppGridName, string tcGridName, string oppOrTc) { return Bp.GetVoucherAmountFieldByGridNames(oppGridName, tcGridName, oppOrTc); }

        public string GetToVoucherTitleFromSchemeCode(string schemeCode) { return Bp.GetToVoucherTitleFromSchemeCode(schemeCode); }

        public string GetCreateRuleFromSchemeCode(string schemeCode) { return Bp.GetCreateRuleFromSchemeCode(schemeCode); }

        public string GetCreatedOppVoucherIDs(string schemeCode) { return Bp.GetCreatedOppVoucherIDs(schemeCode); }
    }

    /// <summary>对账与生单方案（交给 IRReconciliationSchemeBP）</summary>
    public class IRReconciliationSchemeService : BusinessEntityServiceBase<IRReconciliationSchemeBP, IRReconciliationSchemeDTO>, IIRReconciliationSchemeService
    {
        public IRReconciliationSchemeDTO FindByCode(string schemeCode) { return Bp.FindByCode(schemeCode); }
    }

    /// <summary>生单的默认结算方式与银行账号（每方案、每用户）</summary>
    public class IRInteReconciliationSettlementInfoSettingService : BusinessEntityServiceBase<IRInteReconciliationSettlementInfoSettingBP<IRInteReconciliationSettlementInfoSettingDTO>, IRInteReconciliationSettlementInfoSettingDTO>, IIRInteReconciliationSettlementInfoSettingService
    {
        public IRInteReconciliationSettlementInfoSettingDTO FindByCode(string voucherCode) { return Bp.FindByCode(voucherCode); }

        /// <summary>
        /// Settings are looked up by scheme ID and user ID together, so the same scheme can give
        /// each user a different default.
        /// </summary>
        public IRInteReconciliationSettlementInfoSettingDTO FindSettleInfo(string schemeID, string userID) { return Bp.FindSettleInfo(schemeID, userID); }

        /// <summary>
        /// The scheme code travels with the DTO, and the DTO the BP hands back is returned.
        /// </summary>
        public IRInteReconciliationSettlementInfoSettingDTO Save(IRInteReconciliationSettlementInfoSettingDTO dto, string schemeCode) { return Bp.Save(dto, schemeCode); }
    }
}
