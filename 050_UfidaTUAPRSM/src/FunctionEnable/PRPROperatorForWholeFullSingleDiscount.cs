/*
 * Registers code PR0505 as a menu code on a parent operator and sets whether voucher type PR0505
 * is enabled, based on an account option.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRPROperatorForWholeFullSingleDiscount : AbstractOperator
  {
    /// <summary>
    /// The operator passed in, cast to BaseOperator, gets PR0505 added only to its menu codes.
    /// </summary>
    public PRPROperatorForWholeFullSingleDiscount(AbstractOperator o) : base()
    {
      ((BaseOperator) o).MenuCode.Add("PR0505");
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      SetVoucherTypeEnableByCodePara enableByCodePara = new SetVoucherTypeEnableByCodePara();
      enableByCodePara.SetEnumItems(new string[] { "PR0505" });
      // Value "1" disables the voucher type; every other value, including null, enables it.
      if (accountInfoDTO.Value == "1")
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, false);
      else
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, true);
    }
  }
}
