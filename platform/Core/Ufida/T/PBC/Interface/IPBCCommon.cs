using Ufida.T.AA.DTO;
using Ufida.T.PBC.DTO;

namespace Ufida.T.PBC.Interface
{
    /// <summary>计件工资公共服务</summary>
    public interface IPBCCommon
    {
        /// <summary>审核/弃审后更新汇总</summary>
        void UpdataGatherTogether(PieceWageSettleDTO dto, string module);

        /// <summary>存货的计件单位</summary>
        UnitDTO GetPieceUnitByInventory(string idInventory);
    }
}
