/*
 * Declares the service contracts the IR module calls: expense apportion plan lookup,
 * reconciliation scheme create, read, update and delete, the tree-card plan service, the
 * reconciliation service that loads both voucher lists and ticks or unticks matches, and the
 * settlement-info setting service. None carries an implementation, so behaviour on null or unknown
 * input rests with the implementers.
 */
using System.Collections;
using Ufida.T.IR.DTO;

// The IR module's service interfaces (the IR Interface assembly is not in the repo): the members 022-024 call.
namespace Ufida.T.IR.Interface
{
    public interface IExpenseApportionePlanService
    {
        /// <summary>
        /// Returns an untyped IList built from the field list and where text as passed, so callers
        /// cast each element themselves.
        /// </summary>
        IList FindList(string selectedFields, string whereOql);
    }

    public interface IExpenseApportionePlanResultService
    {
    }

    public interface IIRReconciliationSchemeService
    {
        IRReconciliationSchemeDTO FindByCode(string schemeCode);
        IRReconciliationSchemeDTO FindById(object id);
        void Create(IRReconciliationSchemeDTO dto);
        void Update(IRReconciliationSchemeDTO dto);
        void Delete(IRReconciliationSchemeDTO dto);
    }
}

namespace Ufida.T.IR.Interface
{
    /// <summary>A tree-card page's service.</summary>
    public interface ITreeCard
    {
    }

    /// <summary>The reconciliation-scheme tree-card service (023's PlanService).</summary>
    public interface IPlanService : ITreeCard
    {
        /// <summary>
        /// Each member takes the whole tree-card request context rather than ids; ManualExec
        /// answers with a list of strings and GetQueryUrl with a single string.
        /// </summary>
        void Start(TreeCardRequestContext ctx);
        void Stop(TreeCardRequestContext ctx);
        System.Collections.Generic.List<string> ManualExec(TreeCardRequestContext ctx);
        string GetQueryUrl(TreeCardRequestContext ctx);
    }
}

namespace Ufida.T.IR.Interface
{
    using System.Collections.Generic;
    using Ufida.T.EAP.Data;
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>智能对账服务</summary>
    public interface IIRInteReconciliationService
    {
        /// <summary>
        /// Both sides come back through out parameters in one call, oppVoucher first and tcVoucher
        /// second; FindRecoVoucherDtos does the same with DTO lists.
        /// </summary>
        void FindCheckAccountTable(out UFTable oppVoucher, out UFTable tcVoucher);
        void FindRecoVoucherDtos(out List<DTO> oppVoucherDtos, out List<DTO> tcVoucherDtos);
        void AutoTick();
        void HandTick(string oppVoucherIDs, string tcVoucherIDs);
        /// <summary>
        /// Only UnTick takes a scheme code; HandTick and UnTick both receive the selected ids as
        /// one string per side, as the page's tick actions pass them from the request.
        /// </summary>
        void UnTick(string schemeCode, string oppVoucherIDs, string tcVoucherIDs);
        Dictionary<string, int> BatchGenVoucher(string schemeCode, Dictionary<int, int> dicSettleStyle);
        Dictionary<string, int> testReconciliationDocument(List<DTO> dtoList, IRReconciliationSchemeDTO schemeDTO);
        string GetViewSetCodeFromSchemeCode(string schemeCode);
        string GetGridTitleByGridName(string oppGridName, string tcGridName, string oppOrTc);
        string GetVoucherAmountFieldByGridNames(string oppGridName, string tcGridName, string oppOrTc);
        string GetToVoucherTitleFromSchemeCode(string schemeCode);
        string GetCreateRuleFromSchemeCode(string schemeCode);
        string GetCreatedOppVoucherIDs(string schemeCode);
    }

    /// <summary>智能对账生单的结算信息设置服务</summary>
    public interface IIRInteReconciliationSettlementInfoSettingService
    {
        IRInteReconciliationSettlementInfoSettingDTO FindByCode(string voucherCode);
        /// <summary>
        /// Takes scheme and user ids as strings, although the settlement DTO stores them as int.
        /// </summary>
        IRInteReconciliationSettlementInfoSettingDTO FindSettleInfo(string schemeID, string userID);
        IRInteReconciliationSettlementInfoSettingDTO Save(IRInteReconciliationSettlementInfoSettingDTO dto, string schemeCode);
    }
}
