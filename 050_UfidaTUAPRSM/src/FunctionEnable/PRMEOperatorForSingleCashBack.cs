/*
 * Shows or hides the member-related settings of the single-item cash-back voucher based on an
 * account option. These settings are the member-type and integral properties, four find
 * conditions, four list columns and the MemberTypes tab. An option value of "1" shows them all and
 * any other value hides them all. The work is skipped when the data status is DataInDB.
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
    /// 总部单品返利MarketEnable
    /// </summary>
    public class PRMEOperatorForSingleCashBack : AbstractOperator
    {
        /// <summary>
        /// The passed operator is ignored, so this constructor registers nothing.
        /// </summary>
        public PRMEOperatorForSingleCashBack(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, the method leaves all metadata unchanged.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("SingleCashBack:MemberType");
                // This one entry packs three property names separated by semicolons. How it is
                // split is left to MetaDataProcessor.SetVoucherPropertyVisibility.
                voucherPropertyNameList.Add("SingleCashBack:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
                List<string> findConditionNameList = new List<string>();
                // Find conditions are passed by their numeric identifiers, and the list columns
                // below by VoucherList:Field names.
                findConditionNameList.Add("22011");
                findConditionNameList.Add("22015");
                findConditionNameList.Add("32002");
                findConditionNameList.Add("32003");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_SingleCashBack_VoucherList:SalesPromotion.MemberType");
                listFieldList.Add("PR_SingleCashBack_VoucherList:SalesPromotion.IsMemberIntegral");
                listFieldList.Add("PR_SingleCashBack_VoucherList:SalesPromotion.IsUseIntegralAndCash");
                listFieldList.Add("PR_SingleCashBack_VoucherList:SalesPromotion.IsUseStorage");
                // The exact string "1" selects show. Null or any other value selects hide.
                if (accountInfoDTO.Value == "1")
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, true);
                    // The MemberTypes tab is toggled separately because tabs are not covered by
                    // the property, condition or column lists.
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleCashBack", "MemberTypes", true);
                }
                else
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, false);
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleCashBack", "MemberTypes", false);
                }
            }
        }
    }
}
