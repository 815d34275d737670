/*
 * Supplies only the DI0505 voucher code and the RunShopLinePlanning name. Every hook is inherited
 * from AbstractDIFunctionEnable, so this type's behavior depends on how the base uses those two
 * values.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.DI.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    using Ufida.T.EAP.DBLayer;


    /// <summary>
    /// 门店路线跟踪计划-门店路线规划单_DI
    /// </summary>
    public class RunShopLinePlanningDIEnable : AbstractDIFunctionEnable
    {
        public override string VoucherTypeCode
        {
            get
            {
                return "DI0505";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "RunShopLinePlanning";
            }
        }
    }
}
