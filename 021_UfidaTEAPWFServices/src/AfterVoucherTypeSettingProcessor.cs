/*
 * Refreshes workflow mail rules for a voucher type after its workflow solution is saved.
 * AfterSaveWFSolution finds the voucher type by business code, clears the cached solution for that
 * code, and then runs Operate, which rebuilds the rules through CreateWFEmailRuleDTOService.
 */
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.EAP.WF.Services
{
    /// <summary>
    /// 单据类型发布后的
    /// </summary>
    public class AfterVoucherTypeSettingProcessor : AbstractAuditProcessor
    {

        public void AfterSaveWFSolution(string bizCode)
        {
            VoucherTypeDTO voucherTypeDto = WFRelativeStaticService.GetVoucherTypeDTO(bizCode);

            IWFSolutionService wfSolutionService = ServiceFactory.getService<IWFSolutionService>();
            // Clearing the cache entry for this code before Operate means the rule service
            // constructor looks up the solution only after the entry is gone.
            wfSolutionService.RemoveWFSolutionCache(voucherTypeDto.Code);
            this.Operate(voucherTypeDto, DataStatus.UnSubmit);
        }

        /// <summary>
        /// The data status is ignored, so every call rebuilds the rules from the voucher type
        /// alone.
        /// </summary>
        public override void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            new CreateWFEmailRuleDTOService(voucherTypeDto).Create();
        }

        public override bool Validate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            return true;
        }
    }
}
