/*
 * Shows or hides the source-voucher fields of the distribution voucher, its detail rows, its lists
 * and its list search, and limits which source voucher types the search's type field offers. The
 * decision rests on the "Stock" function switch, the account's HasSAProcessMerge flag and the
 * account option value. Operate sorts entries of the form "target:field;field" into paired show
 * and hide lists, filling them in exactly one of four cases. It then passes all nine lists to
 * MetaDataProcessor, the show lists with true and the hide lists with false. The toolbar hook only
 * registers entries on the operator it receives, and the other operator hooks leave it untouched.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher
{
    class DistributionVoucherPSEnable : IDIFunctionEnable
    {
        /// <summary>
        /// Only appends four entries sharing the "DI20 :2:" prefix to the operator's
        /// ToolBarButtonVisibility list; no MetaDataProcessor call is made here.
        /// </summary>
        public void ToolBarOperator(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("DI20 :2:SelectSaleOrder;");
            o.ToolBarButtonVisibility.Add("DI20 :2:SelectSaleDelivery;");
            o.ToolBarButtonVisibility.Add("DI20 :2:AssociateSaleOrder;");
            o.ToolBarButtonVisibility.Add("DI20 :2:AssociateSaleDelivery;");
        }

        public void ColumnOperator(AbstractOperator o)
        {

        }

        public void MenuOperator(AbstractOperator o)
        {

        }

        public void VoucherOperator(AbstractOperator o)
        {

        }

        public void VoucherDetailsOperator(AbstractOperator o)
        {
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {

        }

        public void SearchOperator(AbstractOperator o)
        {

        }

        public void PRTOperator(AbstractOperator o)
        {
        }


        /// <summary>
        /// Exactly one branch runs: the first two cover Stock on, and the nested pair covers Stock
        /// off, because each second condition is the negation of the one before it. Lists that a
        /// case leaves unfilled stay empty but are still passed on at the end.
        /// </summary>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // Read once and reused by every branch test; the switch code here is "Stock", not the
            // "PS" code the sibling classes check.
            bool stockoption = BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");

            // Each entry is "target:field::condition" and restricts the voucher types offered by
            // the search's source-type field; it is filled only in the three cases that show the
            // source fields.
            List<string> sourceVoucherTypeWhereFormula = new List<string>();
            // Show and hide lists come in pairs for each metadata area, and each case fills either
            // the show side or the hide side, never both.
            List<string> sourceVoucherTypeVisibilityLiests = new List<string>();
            List<string> sourceVoucherTypeVisibilityLiestsHide = new List<string>();
            List<string> voucherListVisibilityLiests = new List<string>();
            List<string> voucherListVisibilityLiestsHide = new List<string>();
            List<string> voucherPropertyVisibilityLiests = new List<string>();
            List<string> voucherPropertyVisibilityLiestsHide = new List<string>();
            List<string> voucherdetailPropertyVisibilityLiests = new List<string>();
            List<string> voucherdetailPropertyVisibilityLiestsHide = new List<string>();
            // Stock on, with HasSAProcessMerge set or an option value other than "1": the source
            // fields are shown and the filter allows only DI15. Example: Stock on, merge off,
            // value "0" lands here.
            if (stockoption && (BusinessContext.Current.AccountInfo.HasSAProcessMerge || accountInfoDTO.Value != "1"))
            {
                sourceVoucherTypeVisibilityLiests.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");
                voucherListVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                voucherListVisibilityLiests.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                voucherListVisibilityLiests.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");
                voucherPropertyVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");
                sourceVoucherTypeWhereFormula.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15')");
            }
            else if (stockoption && !BusinessContext.Current.AccountInfo.HasSAProcessMerge && accountInfoDTO.Value == "1")
            {
                sourceVoucherTypeVisibilityLiests.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");
                voucherListVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                voucherListVisibilityLiests.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                voucherListVisibilityLiests.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");
                voucherPropertyVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");
                sourceVoucherTypeWhereFormula.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15','SA03','SA04')");
            }
            else if (!stockoption)
            {
                // The source fields are hidden and no where formula is added, so
                // SetFindConditionEnumRefWhereByFieldName receives an empty list in this case.
                if (BusinessContext.Current.AccountInfo.HasSAProcessMerge || accountInfoDTO.Value != "1")
                {
                    sourceVoucherTypeVisibilityLiestsHide.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");
                    voucherListVisibilityLiestsHide.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                    voucherListVisibilityLiestsHide.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                    voucherListVisibilityLiestsHide.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");
                    voucherPropertyVisibilityLiestsHide.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                    voucherdetailPropertyVisibilityLiestsHide.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                    voucherdetailPropertyVisibilityLiestsHide.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");
                }
                else if (!BusinessContext.Current.AccountInfo.HasSAProcessMerge && accountInfoDTO.Value == "1")
                {
                    sourceVoucherTypeVisibilityLiests.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");
                    voucherListVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                    voucherListVisibilityLiests.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                    voucherListVisibilityLiests.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");
                    voucherPropertyVisibilityLiests.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                    voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                    voucherdetailPropertyVisibilityLiests.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");
                    sourceVoucherTypeWhereFormula.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('SA03','SA04')");
                }
            }
            // The where formula is applied before any visibility call, and each area's show list
            // is passed with true before its hide list is passed with false.
            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(sourceVoucherTypeWhereFormula);
            MetaDataProcessor.SetListFieldVisibility(voucherListVisibilityLiests, true);
            MetaDataProcessor.SetListFieldVisibility(voucherListVisibilityLiestsHide, false);
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(sourceVoucherTypeVisibilityLiests, true);
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(sourceVoucherTypeVisibilityLiestsHide, false);
            MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyVisibilityLiests, true);
            MetaDataProcessor.SetVoucherPropertyVisibility(voucherPropertyVisibilityLiestsHide, false);
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(voucherdetailPropertyVisibilityLiests, true);
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(voucherdetailPropertyVisibilityLiestsHide, false);
        }


    }
}
