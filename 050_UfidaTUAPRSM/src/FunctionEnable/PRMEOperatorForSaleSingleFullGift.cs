/*
 * Shows or hides the SaleSingleFullGift voucher's IsMemberIntegral property, its list column and
 * one find condition, based on an account option value. Operate builds three name lists and hands
 * each one to the matching MetaDataProcessor visibility setter, using the same flag for all three.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRMEOperatorForSaleSingleFullGift : AbstractOperator
  {
    public PRMEOperatorForSaleSingleFullGift(AbstractOperator o) : base()
    {
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // Under Modify nothing is changed; every other status applies the option.
      if (dataStatus != BAP.Base.SM.Interface.DataStatus.Modify)
      {
        List<string> voucherPropertyNameList = new List<string>();
        voucherPropertyNameList.Add("SaleSingleFullGift:IsMemberIntegral");
        List<string> findConditionNameList = new List<string>();
        // Find conditions are identified by numeric ID strings, not by property names.
        findConditionNameList.Add("32065");
        List<string> allColumns = new List<string>();
        allColumns.Add("PR_SaleSingleFullGift_VoucherList:SalesPromotion.IsMemberIntegral");
        // Only the exact string "1" shows the items; any other value, null included, hides them.
        if (accountInfoDTO.Value == "1")
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
          MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
          MetaDataProcessor.SetListFieldVisibility(allColumns, true);
        }
        else
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
          MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
          MetaDataProcessor.SetListFieldVisibility(allColumns, false);
        }
      }
    }
  }
}
