/*
 * Companion operator found by the For plus MemberType naming rule. Its constructor registers menu
 * code ME01, privilege code AA1070 and the MemberType voucher name on the operator that created
 * it, and Operate only runs the base step.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    public class AADRMEOperatorForMemberType : AbstractOperator
    {

        public AADRMEOperatorForMemberType(AbstractOperator objRef)
        {
            // This direct cast throws InvalidCastException unless the operator passed in is a
            // BaseOperator.
            BaseOperator baseOperator = (BaseOperator)objRef;
            baseOperator.MenuCode.Add("ME01");
            baseOperator.PrivilegeVisibilityByCode.Add("AA1070");


            //记录单据 在工作流中会用到，没有的话 工作流会找不到该单据在eap_pdmt_doctype 报错
            baseOperator.VoucherNamesInVoucherDesignPage.Add("MemberType");
        }


        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);


        }

    }//end class

}//end namespace
