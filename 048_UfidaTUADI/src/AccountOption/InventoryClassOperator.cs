/*
 * Gathers inventory class visibility settings. At construction each registered option instance
 * adds its entries first. Fixed entries for replenishment rules, a purchase order build search and
 * one enum item follow, and Operate defers to the base class.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 基础物料存货类对存货的控制
    /// </summary>
    public class InventoryClassOperator : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }

        public InventoryClassOperator()
        {
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.InventoryClassOperator(this);
            });

            //补充补货规则设置中，批量填加时可编辑表格在新建与维护中补充字段可见性
            EditableTableColumnVisibilityByID.Add("ReplenishmentRuleSetting_Store;InventoryClass");
            // Editable-table entries use "table;column", unlike the "scene:field" form of the
            // filter condition entries.
            EditableTableColumnVisibilityByID.Add("ReplenishmentRuleSetting_Customer;InventoryClass");

            //补充DI_RRABulidPurchaseOrder.DTO中DTO.Inventory.InventoryClass.ID的可见性控制
            FilterConditionVisibilityByFieldName.Add("DI_RRABulidPurchaseOrder:RRABulidPurchaseOrderDTO.Inventory.InventoryClass.ID;");

            //补充用品主体存在存货类时储值卡业务类型枚举可见性可见性
            SetEnumItemVisibleByIDPara Para = new SetEnumItemVisibleByIDPara();
            // Enum item 2116 is passed as an ID through a parameter object rather than as a string
            // entry.
            Para.SetEnumItems("2116");
            EnumItemVisibleByIDParaList.Add(Para);
            FilterConditionVisibilityByFieldName.Add("ReplenishmentRuleBatchUpdateCondition:idinventoryclass");
        }
    }    
}
