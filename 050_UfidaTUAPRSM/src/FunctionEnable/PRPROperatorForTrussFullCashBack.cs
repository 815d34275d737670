/*
 * Controls voucher type PR0504. The constructor registers the code with the passed operator's
 * menu-code list. Operate enables or disables the voucher type by code based on the account
 * option, regardless of data status.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    ///  总部组合满返PrivilegeEnable
    /// </summary>
    public class PRPROperatorForTrussFullCashBack : AbstractOperator
    {
        public PRPROperatorForTrussFullCashBack(AbstractOperator o)
        {
            // Only the menu code is added here. No voucher-type visibility entry is registered for
            // PR0504.
            o.MenuCode.Add("PR0504");
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            SetVoucherTypeEnableByCodePara setVoucherTypeEnableByCodePara = new SetVoucherTypeEnableByCodePara();
            setVoucherTypeEnableByCodePara.SetEnumItems("PR0504");

            // The mapping is inverted: "1" disables the voucher type, and any other value enables
            // it.
            if (accountInfoDTO.Value == "1")
            {
                MetaDataProcessor.SetVoucherTypeEnableByCode(setVoucherTypeEnableByCodePara, false);
            }
            else
            {
                MetaDataProcessor.SetVoucherTypeEnableByCode(setVoucherTypeEnableByCodePara, true);
            }
        }
    }
}
