/*
 * Shows or hides the member-related settings of the single-item special-price voucher based on an
 * account option. These settings are three header properties, the MemberPrice detail field, five
 * find conditions, six list columns and the MemberTypes tab. An option value of "1" shows
 * everything and any other value hides everything. Nothing is changed when the data status is
 * DataInDB.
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
    /// 总部单品特价MarketEnable
    /// </summary>
    public class PRMEOperatorForSingleDiscount : AbstractOperator
    {
        /// <summary>
        /// The passed operator is not used, so no codes are registered with it.
        /// </summary>
        public PRMEOperatorForSingleDiscount(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, the method does nothing.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("SingleDiscount:MemberType");
                // This one entry carries three property names joined by semicolons.
                // MetaDataProcessor handles the split.
                voucherPropertyNameList.Add("SingleDiscount:IsMemberIntegral;IsUseIntegralAndCash;IsUseStorage");
                voucherPropertyNameList.Add("SingleDiscount:IsMemberDiscount");
                // Detail-line fields are kept in their own list because they use a three-part
                // Voucher:Details:Field path and a separate processor call.
                List<string> voucherDetailsPropertyList = new List<string>();
                voucherDetailsPropertyList.Add(@"SingleDiscount:Details:MemberPrice");
                List<string> findConditionNameList = new List<string>();
                // The five find conditions are identified only by number.
                findConditionNameList.Add("21978");
                findConditionNameList.Add("21980");
                findConditionNameList.Add("21982");
                findConditionNameList.Add("32000");
                findConditionNameList.Add("32001");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_SingleDiscount_VoucherList:SalesPromotion.MemberType");
                listFieldList.Add("PR_SingleDiscount_VoucherList:SalesPromotion.IsMemberIntegral");
                listFieldList.Add("PR_SingleDiscount_VoucherList:SalesPromotion.IsMemberDiscount");
                listFieldList.Add("PR_SingleDiscount_VoucherList:MemberPrice");
                listFieldList.Add("PR_SingleDiscount_VoucherList:SalesPromotion.IsUseIntegralAndCash");
                listFieldList.Add("PR_SingleDiscount_VoucherList:SalesPromotion.IsUseStorage");
                // Only the exact string "1" shows the items. Any other value hides them.
                if (accountInfoDTO.Value == "1")
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, true);
                    // The MemberPrice detail field follows the same show or hide choice as the
                    // header properties.
                    MetaDataProcessor.SetVoucherDetailsPropertyVisibility(voucherDetailsPropertyList, true);
                    // The MemberTypes tab is switched separately from the field lists.
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleDiscount", "MemberTypes", true);
                }
                else
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, false);
                    MetaDataProcessor.SetVoucherDetailsPropertyVisibility(voucherDetailsPropertyList, false);
                    MetaDataProcessor.SetVoucherTabVisibilityByName("SingleDiscount", "MemberTypes", false);
                }
            }
        }
    }
}
