/*
 * Shows the store name column of the shop-patrol record search list and the store ID filter of its
 * search condition. It does this by adding one spec to each matching BaseOperator list; every
 * other hook is empty.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher
{
    /// <summary>
    /// 巡店记录查询表体门店名称可见性控制和巡店记录查询条件门店参照可见性控制
    /// </summary>
    class RunShopRecordSearchListREEnable : IDIFunctionEnable
    {
        #region IDIFunctionEnable 成员

        public void ToolBarOperator(AbstractOperator o)
        {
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
        /// Table specs separate the table ID and column with semicolons rather than a colon.
        /// </summary>
        public void VoucherDetailsOperator(AbstractOperator o)
        {
            //可见
                ((BaseOperator)o).EditableTableColumnVisibilityByID.Add("RunShopRecordSearchList;Store_Name;");
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// The filter spec is the search view DI_RunShopRecordSearch, a colon, then the Store.id
        /// field.
        /// </summary>
        public void SearchOperator(AbstractOperator o)
        {
            //可见
           ((BaseOperator)o).FilterConditionVisibilityByFieldName.Add("DI_RunShopRecordSearch:Store.id");
        }

        public void PRTOperator(AbstractOperator o)
        {
        }
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }
        #endregion
    }
}
