/*
 * Price-setting entity for its DTO; behavior comes from the PriceSetting base.
 */
using Ufida.T.PBC.BE;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BE
{
    public class WarehousingLogisticsPriceSetting : PriceSetting<Ufida.T.WL.DTO.WarehousingLogisticsPriceSettingDTO>
    {
    }
}
