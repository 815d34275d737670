/*
 * Base class for the rule builders: the constructor stores the voucher type and loads its workflow
 * solution by the type's code for subclasses to read, and Create does nothing here.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.EAP.WF.Services
{
    internal class BaseCreateRuleService
    {
        protected VoucherTypeDTO _vouTypeDto;
        protected WFSolution _wfSolution;

        public BaseCreateRuleService(VoucherTypeDTO dto)
        {
            _vouTypeDto = dto;

            IWFSolutionService wfSolutionService = ServiceFactory.getService<IWFSolutionService>();
            _wfSolution = wfSolutionService.GetWFSolutionByBizCode(dto.Code);
        }

        public virtual void Create()
        {
        }
    }
}
