/*
 * Makes the shop-patrol registration voucher's store fields visible. It adds the AssignStore
 * toolbar button for DI0505, plus the Store and Store_CheckAddress detail properties of
 * RunShopLineDetailDTOs. Every other hook, Operate included, does nothing.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher
{
    /// <summary>
    /// 巡店登记单配置方案处理门店可见性
    /// </summary>
    class RunShopLineCardREEnable:IDIFunctionEnable
    {
        #region IDIFunctionEnable 成员

        public void ToolBarOperator(AbstractOperator o)
        {
            ((BaseOperator)o).ToolBarButtonVisibility.Add("DI0505:2:AssignStore;");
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

        /// <summary>
        /// Each detail spec is the voucher name, the detail collection and the property, joined by
        /// colons.
        /// </summary>
        public void VoucherDetailsOperator(AbstractOperator o)
        {
            //显示
            ((BaseOperator)o).VoucherDetailsPropertyByVisibility.Add("RunShopLineCard:RunShopLineDetailDTOs:Store;");
            ((BaseOperator)o).VoucherDetailsPropertyByVisibility.Add("RunShopLineCard:RunShopLineDetailDTOs:Store_CheckAddress;");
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
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }

        public string VoucherTypeCode
        {
            get { return "DI0510"; }
        }

        public string VoucherName
        {
            get { return "RunShopLineCard"; }
        }
        #endregion
    }
}
