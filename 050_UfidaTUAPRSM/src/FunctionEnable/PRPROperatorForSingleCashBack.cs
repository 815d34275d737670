/*
 * Controls voucher type PR0502. The constructor registers the code with the passed operator's
 * menu-code and voucher-type visibility lists. Operate enables or disables the voucher type by
 * code based on the account option, regardless of data status.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 总部单品返利PrivilegeEnable
    /// </summary>
    class PRPROperatorForSingleCashBack : AbstractOperator
    {
        public PRPROperatorForSingleCashBack(AbstractOperator o)
        {
            // The code is added to the collections of the passed operator o.
            o.MenuCode.Add("PR0502");
            o.VoucherTypeVisibility.Add("PR0502");
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            SetVoucherTypeEnableByCodePara setVoucherTypeEnableByCodePara = new SetVoucherTypeEnableByCodePara();
            setVoucherTypeEnableByCodePara.SetEnumItems("PR0502");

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
