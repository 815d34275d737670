/*
 * Controls voucher type PR0501. The constructor registers the code with the passed operator's
 * menu-code and voucher-type visibility lists. Operate enables or disables the voucher type by
 * code based on the account option, with no data-status check.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 总部单品特价PrivilegeEnable
    /// </summary>
    public class PRPROperatorForSingleDiscount : AbstractOperator
    {
        public PRPROperatorForSingleDiscount(AbstractOperator o)
        {
            // The code is added to the collections of the passed operator o.
            o.MenuCode.Add("PR0501");
            o.VoucherTypeVisibility.Add("PR0501");
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            SetVoucherTypeEnableByCodePara setVoucherTypeEnableByCodePara = new SetVoucherTypeEnableByCodePara();
            setVoucherTypeEnableByCodePara.SetEnumItems("PR0501");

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
