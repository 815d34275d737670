/*
 * Implements IPBCCommon: it looks up an inventory's piece unit itself and hands summary updates to
 * the IPBCCommon instance created from the interface type when this object is built.
 */
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;
using Ufida.T.PBC.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.PBC.Service
{
    /// <summary>
    /// 计件工资公共服务：存货的计件单位按存货档案(AA_Inventory)的司机计件单位取计量单位(AA_Unit)：02 销售单位、03 库存单位，01 或未设为主计量单位；
    /// 审核/弃审后更新汇总由服务替身回答。
    /// </summary>
    public class PBCCommonService : IPBCCommon
    {
        private readonly IPBCCommon standIn = (IPBCCommon)ServiceStandIn.Create(typeof(IPBCCommon));

        public void UpdataGatherTogether(PieceWageSettleDTO dto, string module) { standIn.UpdataGatherTogether(dto, module); }

        public UnitDTO GetPieceUnitByInventory(string idInventory)
        {
            // Reads the inventory by ID through DTOPersister.
            InventoryDTO inventory = (InventoryDTO)new DTOPersister().SearchByID(new InventoryDTO(), idInventory);
            EnumItem driverPieceUnit = inventory.DriverPieceUnit;
            // DriverPieceUnit 02 picks the sales unit and 03 the stock unit; 01, any other id or
            // no setting falls through to the main unit.
            if (driverPieceUnit != null && driverPieceUnit.Id == PBCEnumItemHelper.Enum_DriverPieceUnit_02.Id) return inventory.UnitBySale;
            if (driverPieceUnit != null && driverPieceUnit.Id == PBCEnumItemHelper.Enum_DriverPieceUnit_03.Id) return inventory.UnitByStock;
            return inventory.Unit;
        }
    }
}
