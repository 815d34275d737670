/*
 * Registers code PR0508 as a menu code on a parent operator and sets whether voucher type PR0508
 * is enabled, based on an account option.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRPROperatorForTrussFullGift : AbstractOperator
  {
    /// <summary>
    /// The passed operator, cast to BaseOperator, gets PR0508 added only to its menu codes.
    /// </summary>
    public PRPROperatorForTrussFullGift(AbstractOperator o) : base()
    {
      ((BaseOperator) o).MenuCode.Add("PR0508");
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      SetVoucherTypeEnableByCodePara enableByCodePara = new SetVoucherTypeEnableByCodePara();
      enableByCodePara.SetEnumItems(new string[] { "PR0508" });
      // Value "1" disables the voucher type; every other value enables it.
      if (accountInfoDTO.Value == "1")
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, false);
      else
        MetaDataProcessor.SetVoucherTypeEnableByCode(enableByCodePara, true);
    }
  }
}
