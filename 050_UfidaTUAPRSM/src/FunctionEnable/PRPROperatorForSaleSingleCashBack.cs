/*
 * Controls voucher type PR0509. At construction the code is registered with the passed operator's
 * menu-code and voucher-type visibility lists. Operate then enables or disables the voucher type
 * by code based on the account option, in every data status.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 总部销售单返利PrivilegeEnable
    /// </summary>
    class PRPROperatorForSaleSingleCashBack : AbstractOperator
    {
        public PRPROperatorForSaleSingleCashBack(AbstractOperator o)
        {
            // The code is added to the collections of the passed operator o, not of this instance.
            o.MenuCode.Add("PR0509");
            o.VoucherTypeVisibility.Add("PR0509");
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            SetVoucherTypeEnableByCodePara setVoucherTypeEnableByCodePara = new SetVoucherTypeEnableByCodePara();
            setVoucherTypeEnableByCodePara.SetEnumItems("PR0509");

            // The mapping is inverted: an option value of "1" disables the voucher type, and any
            // other value enables it.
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
