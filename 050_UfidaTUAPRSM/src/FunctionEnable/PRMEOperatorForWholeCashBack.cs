/*
 * Switches the member-related parts of the WholeCashBack voucher together, based on an account
 * option. These parts are two voucher property entries, four find conditions, four list columns
 * and the MemberTypes tab. Each branch passes one flag to all four MetaDataProcessor calls, so the
 * member fields, filters, columns and tab are always shown or hidden as a group.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
  public class PRMEOperatorForWholeCashBack : AbstractOperator
  {
    public PRMEOperatorForWholeCashBack(AbstractOperator o) : base()
    {
    }

    public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
    {
      // Nothing is applied when the status is Modify.
      if (dataStatus != BAP.Base.SM.Interface.DataStatus.Modify)
      {
        List<string> voucherPropertyNameList = new List<string>();
        voucherPropertyNameList.Add("WholeCashBack:MemberType");
        // One string carries three property names after the WholeCashBack prefix, separated by
        // semicolons.
        voucherPropertyNameList.Add("WholeCashBack:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
        List<string> findConditionNameList = new List<string>();
        findConditionNameList.Add("22044");
        findConditionNameList.Add("22048");
        findConditionNameList.Add("32005");
        findConditionNameList.Add("32006");
        List<string> allColumns = new List<string>();
        allColumns.Add("PR_WholeCashBack_VoucherList:SalesPromotion.MemberType");
        allColumns.Add("PR_WholeCashBack_VoucherList:SalesPromotion.IsMemberIntegral");
        allColumns.Add("PR_WholeCashBack_VoucherList:SalesPromotion.IsUseIntegralAndCash");
        allColumns.Add("PR_WholeCashBack_VoucherList:SalesPromotion.IsUseStorage");
        // Only "1" shows the group; anything else, including null, hides it.
        if (accountInfoDTO.Value == "1")
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
          MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
          MetaDataProcessor.SetListFieldVisibility(allColumns, true);
          // The MemberTypes tab is set by voucher and tab name in a separate call, because it is
          // not part of any of the lists above.
          MetaDataProcessor.SetVoucherTabVisibilityByName("WholeCashBack", "MemberTypes", true);
        }
        else
        {
          MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
          MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
          MetaDataProcessor.SetListFieldVisibility(allColumns, false);
          MetaDataProcessor.SetVoucherTabVisibilityByName("WholeCashBack", "MemberTypes", false);
        }
      }
    }
  }
}
