/*
 * Registers voucher type code PR0510 with a parent operator and sets whether that voucher type is
 * enabled, based on an account option.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRPROperatorForSaleSingleFullGift : AbstractOperator
  {
    /// <summary>
    /// The operator passed in is cast to BaseOperator and gets PR0510 added to both its menu codes
    /// and its voucher type visibility list.
    /// </summary>
    public PRPROperatorForSaleSingleFullGift(AbstractOperator o) : base()
    {
      ((BaseOperator) o).MenuCode.Add("PR0510");
      ((BaseOperator) o).VoucherTypeVisibility.Add("PR0510");
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      SetVoucherTypeEnableByCodePara enableByCodePara = new SetVoucherTypeEnableByCodePara();
      enableByCodePara.SetEnumItems(new string[] { "PR0510" });
      // Value "1" disables PR0510; any other value, null included, enables it.
      if (accountInfoDTO.Value == "1")
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, false);
      else
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, true);
    }
  }
}
