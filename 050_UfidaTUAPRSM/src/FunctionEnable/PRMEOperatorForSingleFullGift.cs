/*
 * Shows or hides the member-related settings of the single-item full-gift voucher based on an
 * account option. These settings are the member-type and integral properties, four find
 * conditions, four list columns and the MemberTypes tab. An option value of "1" makes them visible
 * and any other value hides them. When the data status is DataInDB the method changes nothing.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 总部单品满赠MarketEnable
    /// </summary>
    public class PRMEOperatorForSingleFullGift : AbstractOperator
    {
        /// <summary>
        /// The passed operator is ignored, so nothing is registered with it.
        /// </summary>
        public PRMEOperatorForSingleFullGift(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, the metadata is left as it is.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("SingleFullGift:MemberType");
                // This one entry names three properties separated by semicolons. Splitting is left
                // to MetaDataProcessor.
                voucherPropertyNameList.Add("SingleFullGift:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
                List<string> findConditionNameList = new List<string>();
                // The find conditions are given by numeric identifiers.
                findConditionNameList.Add("22095");
                findConditionNameList.Add("22098");
                findConditionNameList.Add("32015");
                findConditionNameList.Add("32016");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_SingleFullGift_VoucherList:SalesPromotion.MemberType");
                listFieldList.Add("PR_SingleFullGift_VoucherList:SalesPromotion.IsMemberIntegral");
                listFieldList.Add("PR_SingleFullGift_VoucherList:SalesPromotion.IsUseIntegralAndCash");
                listFieldList.Add("PR_SingleFullGift_VoucherList:SalesPromotion.IsUseStorage");
                // The exact string "1" shows the items. Null and every other value hide them.
                if (accountInfoDTO.Value == "1")
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, true);
                    // The MemberTypes tab is toggled in addition to the field lists, which do not
                    // cover tabs.
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleFullGift", "MemberTypes", true);
                }
                else
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, false);
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleFullGift", "MemberTypes", false);
                }
            }
        }
    }
}
