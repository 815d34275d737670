using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  /// <summary>
  /// Shows or hides the member-related parts of the WholeFullSingleDiscount promotion voucher
  /// according to the account option.
  /// </summary>
  public class PRMEOperatorForWholeFullSingleDiscount : AbstractOperator
  {
    public PRMEOperatorForWholeFullSingleDiscount(AbstractOperator o) : base()
    {
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // On Modify nothing changes, so visibility is only set when the option is created or
      // removed.
      if (dataStatus != BAP.Base.SM.Interface.DataStatus.Modify)
      {
        List<string> stringList = new List<string>();
        stringList.Add("WholeFullSingleDiscount:MemberType");
        // One entry can carry several properties, separated by semicolons, for the same voucher.
        stringList.Add("WholeFullSingleDiscount:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
        List<string> stringList2 = new List<string>();
        stringList2.Add("22079");
        stringList2.Add("22083");
        stringList2.Add("32012");
        stringList2.Add("32013");
        List<string> allColumns = new List<string>();
        allColumns.Add("PR_WholeFullSingleDiscount_VoucherList:SalesPromotion.MemberType");
        allColumns.Add("PR_WholeFullSingleDiscount_VoucherList:SalesPromotion.IsMemberIntegral");
        allColumns.Add("PR_WholeFullSingleDiscount_VoucherList:SalesPromotion.IsUseIntegralAndCash");
        allColumns.Add("PR_WholeFullSingleDiscount_VoucherList:SalesPromotion.IsUseStorage");
        // Only the exact string "1" shows the fields; any other value, null included, hides them.
        if (accountInfoDTO.Value == "1")
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(stringList, true);
          MetaDataProcessor.SetFindConditionVisibility(stringList2, true);
          MetaDataProcessor.SetListFieldVisibility(allColumns, true);
          // The MemberTypes tab follows the same switch as the fields, so the tab and its columns
          // stay in step.
          MetaDataProcessor.SetVoucherTabVisibilityByName("WholeFullSingleDiscount", "MemberTypes", true);
        }
        else
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(stringList, false);
          MetaDataProcessor.SetFindConditionVisibility(stringList2, false);
          MetaDataProcessor.SetListFieldVisibility(allColumns, false);
          MetaDataProcessor.SetVoucherTabVisibilityByName("WholeFullSingleDiscount", "MemberTypes", false);
        }
      }
    }
  }
}
