/*
 * Shows or hides the member-integral field of the sale-single cash-back voucher based on an
 * account option. An option value of "1" makes one voucher property, one find condition and one
 * list column visible. Any other value hides the same three items. Nothing changes when the data
 * status is DataInDB.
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
    /// 总部销售单返利MarketEnable
    /// </summary>
    class PRMEOperatorForSaleSingleCashBack : AbstractOperator
    {
        /// <summary>
        /// The passed operator is not used, so this constructor registers no menu codes or
        /// visibility entries with it.
        /// </summary>
        public PRMEOperatorForSaleSingleCashBack(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, the method returns without touching any metadata.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("SaleSingleCashBack:IsMemberIntegral");
                List<string> findConditionNameList = new List<string>();
                findConditionNameList.Add("32034");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_SaleSingleCashBack_VoucherList:SalesPromotion.IsMemberIntegral");
                // The check is an exact string match. "0", an empty string and a null value all
                // take the hide branch.
                if (accountInfoDTO.Value == "1")
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, true);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, true);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, true);
                }
                else
                {
                    MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyNameList, false);
                    MetaDataProcessor.SetFindConditionVisibility(findConditionNameList, false);
                    MetaDataProcessor.SetListFieldVisibility(listFieldList, false);
                }
            }
        }
    }
}
