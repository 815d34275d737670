/*
 * Overwrites the incoming option value on the caller's DTO with the current result of
 * SCMOption.IsOpenBCRetailStatus(), then hands the DTO to a new REEnableOperator; the submitted
 * value is therefore replaced and the base Operate is not invoked.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.BusinessEngine.TD.Voucher;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dto.Biz.VoucherDesign;
using Ufida.T.SCM.Base;
using Ufida.T.UA.DI.FunctionEnable;

namespace Ufida.T.UA.DI.AccountOption
{
    public class OpenBCRetailStatusOperator : AbstractOperator
    {
        public OpenBCRetailStatusOperator() : base() { }
        public override void Operate(SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            REEnableOperator formula = new REEnableOperator();
            accountInfoDTO.Value = SCMOption.IsOpenBCRetailStatus().ToString();
            formula.Operate(accountInfoDTO, dataStatus);
        }
    }
}
