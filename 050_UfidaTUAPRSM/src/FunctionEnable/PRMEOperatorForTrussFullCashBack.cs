/*
 * Shows or hides the member-related settings of the combined full cash-back voucher based on an
 * account option. These settings are the member-type and integral properties, four find
 * conditions, four list columns and the MemberTypes tab. An option value of "1" makes them all
 * visible and any other value hides them all. Nothing happens when the data status is DataInDB.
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
    ///  总部组合满返MarketEnable
    /// </summary>
    public class PRMEOperatorForTrussFullCashBack : AbstractOperator
    {
        /// <summary>
        /// The passed operator is not used, so this constructor registers nothing.
        /// </summary>
        public PRMEOperatorForTrussFullCashBack(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, the method returns without changes.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("TrussFullCashBack:MemberType");
                // This one entry holds three property names separated by semicolons.
                // MetaDataProcessor splits them.
                voucherPropertyNameList.Add("TrussFullCashBack:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
                List<string> findConditionNameList = new List<string>();
                // The find conditions are identified by number only.
                findConditionNameList.Add("22061");
                findConditionNameList.Add("22064");
                findConditionNameList.Add("32009");
                findConditionNameList.Add("32010");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_TrussFullCashBack_VoucherList:SalesPromotion.MemberType");
                listFieldList.Add("PR_TrussFullCashBack_VoucherList:SalesPromotion.IsMemberIntegral");
                listFieldList.Add("PR_TrussFullCashBack_VoucherList:SalesPromotion.IsUseIntegralAndCash");
                listFieldList.Add("PR_TrussFullCashBack_VoucherList:SalesPromotion.IsUseStorage");
                // Only the exact string "1" shows the items. Any other value, including null,
                // hides them.
                if (accountInfoDTO.Value == "1")
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, true);
                    // The MemberTypes tab is switched on its own because the lists above cover
                    // only fields.
                    MetaDataProcessor.SetVoucherTabVisibilityByName("TrussFullCashBack", "MemberTypes", true);
                }
                else
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, false);
                    MetaDataProcessor.SetVoucherTabVisibilityByName("TrussFullCashBack", "MemberTypes", false);
                }
            }
        }
    }
}
