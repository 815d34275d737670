/*
 * Maps the DI0520 voucher code to the RunShopLineNodeCard name and overrides MenuOperator with an
 * empty body, so base menu handling is skipped; all other hooks come from
 * AbstractDIFunctionEnable.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
      public class RunShopLineNodeCardDIEnable : AbstractDIFunctionEnable
    {
        /// <summary>
        /// 门店路线跟踪单-门店路线节点记录卡_DI
        /// </summary>

        public override string VoucherTypeCode
        {
            get
            {
                return "DI0520";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "RunShopLineNodeCard";
            }
        }

        public override void MenuOperator(AbstractOperator o)
        {

        }
    }
}
