/*
 * Adjusts the replenishment (RRA) screens for retail. It adds toolbar, column and editable-table
 * visibility entries to the BaseOperator. It passes SQL that retitles a voucher tab and sets a
 * search item's IsSystem flag, depending on whether retail (RE, new RE or BC retail status) is on.
 * Outside inner data status, it has RRAFunctionEnableHelper set menu visibility and control names.
 */
using System;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.VCache;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher
{
    public class RRAREEnable : IDIFunctionEnable
    {
        #region IDIFunctionEnable 成员

        /// <summary>
        /// Adds the BatSelStore button spec for menu DI1005.
        /// </summary>
        public void ToolBarOperator(AbstractOperator o)
        {
            ((BaseOperator)o).ToolBarButtonVisibility.Add("DI1005:2:BatSelStore");
        }

        public void ColumnOperator(AbstractOperator o)
        {
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DI_RRASelectHeader:Store.Name");
        }

        public void MenuOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// The title of voucher tab row 395 reads "门店仓库可用量" when retail is on and "要货仓库可用量"
        /// otherwise.
        /// </summary>
        public void VoucherOperator(AbstractOperator o)
        {
            //设置门店仓库可用量中仓库名称
            string sql = "update eap_VoucherTab set Title = '{0}' where [ID]='395'";
            if (SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus())
            {
                o.SetOptionOperatorSql(String.Format(sql, "门店仓库可用量"));
            }
            else
            {
                o.SetOptionOperatorSql(String.Format(sql, "要货仓库可用量"));
            }
            //清除表的CACHE，使得更新生效。
            TableCacheManager.ResetCache(TPContext.Current.User.DataSource, "eap_VoucherTab", true, false);
        }

        /// <summary>
        /// Entries are table ID;column, and the priority-level entry also lists Store_Code after a
        /// colon.
        /// </summary>
        public void VoucherDetailsOperator(AbstractOperator o)
        {
            ((BaseOperator)o).EditableTableColumnVisibilityByID.Add("RRAStoreCustomerTable;Store");
            ((BaseOperator)o).EditableTableColumnVisibilityByID.Add("RRAResultTable;Store");
            ((BaseOperator)o).EditableTableColumnVisibilityByID.Add("ReplenishmentPriorityLevelTable;Store:Store_Code");
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Search item 22567 gets IsSystem 0 when retail is on and 1 otherwise.
        /// </summary>
        public void SearchOperator(AbstractOperator o)
        {
            //界面设置中门店仓库可用量的维度区分。
            {
                string sql;
                if (SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus())
                {
                    sql = "update EAP_SearchItem_Ext set IsSystem=0 where Id='22567'";
                }
                else
                {
                    sql = "update EAP_SearchItem_Ext set IsSystem=1 where Id='22567'";
                }
                o.SetOptionOperatorSql(sql);
            }
        }
        public void PRTOperator(AbstractOperator o)
        {

        }
        /// <summary>
        /// Inner data status skips both helper calls; otherwise menu visibility is set before
        /// control names.
        /// </summary>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            if (dataStatus != DataStatus.Inner)
            {
                RRAFunctionEnableHelper.SetRRAMenuVisibility();
                RRAFunctionEnableHelper.SetRRAControlName();
            }
        }
        #endregion
    }
}
