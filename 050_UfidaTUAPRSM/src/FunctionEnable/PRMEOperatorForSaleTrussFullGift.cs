/*
 * Shows or hides the member-integral property, find condition and list column of the combined
 * full-gift sale voucher based on an account option. The class also has a helper that swaps which
 * of two print templates is placed in that voucher's print directory. Operate acts only when the
 * data status is not DataInDB. It shows the items when the option value is "1" and hides them
 * otherwise. The print-template helper runs raw SQL through a session from DBSessionFactory and is
 * not called from Operate.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 总部销售单组合满赠MarketEnable
    /// </summary>
    public class PRMEOperatorForSaleTrussFullGift : AbstractOperator
    {
        /// <summary>
        /// The passed operator is ignored, so nothing is registered with it.
        /// </summary>
        public PRMEOperatorForSaleTrussFullGift(AbstractOperator o)
        {

        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the status is DataInDB, no visibility is changed.
            if (dataStatus != DataStatus.DataInDB)
            {
                List<string> voucherPropertyNameList = new List<string>();
                voucherPropertyNameList.Add("SaleTrussFullGift:IsMemberIntegral");
                List<string> findConditionNameList = new List<string>();
                findConditionNameList.Add("32065");
                List<string> listFieldList = new List<string>();
                listFieldList.Add("PR_SaleTrussFullGift_VoucherList:SalesPromotion.IsMemberIntegral");
                // Only the exact string "1" shows the items. Every other value, including null,
                // hides them.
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

        /// <summary>
        /// 根据会员积分启用情况动态改变打印模板
        /// </summary>
        /// <param name="isMemberEnable"></param>
        protected void ChangeDefaultPrintTemplate(bool isMemberEnable)
        {
            // The two branches assign IdPrintDir and title in opposite directions, so calling with
            // true and then false restores the first layout.
            string Sql = string.Empty;
            if (isMemberEnable)
            {
                // Enabled case: the template named by the numeric identifier gets IdPrintDir 0 and
                // its own name as title. The SaleTrussFullGift template moves into the print
                // directory named SaleTrussFullGift and gets the Chinese title.
                Sql = " update eap_printtemplate set IdPrintDir=0,[title]='131462135152398601' where [name]='131462135152398601';\r\n                update eap_printtemplate set IdPrintDir = (select ID from eap_printdir where [name]='SaleTrussFullGift'),[title]='销售组合满赠' where [name] ='SaleTrussFullGift';";
            }
            else
            {

                // Disabled case: the SaleTrussFullGift template gets IdPrintDir 0 and its own name
                // as title. The numeric-named template takes the SaleTrussFullGift directory and
                // the Chinese title.
                Sql = " update eap_printtemplate set IdPrintDir=0,[title]='SaleTrussFullGift' where [name]='SaleTrussFullGift';\r\n                update eap_printtemplate set IdPrintDir = (select ID from eap_printdir where [name]='SaleTrussFullGift'),[title]='销售组合满赠' where [name] ='131462135152398601';";
            }
            // Both UPDATE statements are sent as one batch in a single non-query call.
            DBSessionFactory.getDBSession().executeNonQuery(Sql);
        }
    }
}
