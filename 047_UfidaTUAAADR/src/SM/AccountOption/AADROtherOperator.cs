/*
 * Helper operators that take another AbstractOperator and, in their constructors, add visibility
 * keys to that operator's lists rather than their own: voucher detail properties, voucher
 * properties, column set columns and filter conditions. Each key starts with a voucher, DTO or
 * list name, followed by colon-separated or dotted path parts.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    /// <summary>
    /// 启用商品分类
    /// </summary>
    public class AADRInventoryClassOperatorForMemberType : AbstractOperator
    {
        /// <summary>
        /// Adds the InventoryClass entry under both the DiscountDetails and the IntegralDetails of
        /// MemberType.
        /// </summary>
        public AADRInventoryClassOperatorForMemberType(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("MemberType:DiscountDetails:InventoryClass");
            o.VoucherDetailsPropertyByVisibility.Add("MemberType:IntegralDetails:InventoryClass");
        }
    }

    /// <summary>
    /// 启用往来对象分类
    /// </summary>
    public class AADRPartnerClassOperatorForMember : AbstractOperator
    {
        public AADRPartnerClassOperatorForMember(AbstractOperator o)
        {
            o.VouchersAndPropertyByVisibility.Add("Member:PartnerClass");
        }
    }

    /// <summary>
    /// 启用多币种
    /// </summary>
    public class AADRCurrencyOperatorForStore : AbstractOperator
    {
        public AADRCurrencyOperatorForStore(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("Store:SettleStyleDetails:BankAccount_Currency");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StoreDTO:SettleStyleDetails.BankAccount.Currency.Name");
            o.FilterConditionVisibilityByFieldName.Add("StoreList:StoreDTO.SettleStyleDetails.BankAccount.Currency.ID");
        }
    }

    /// <summary>
    /// 启用多币种
    /// </summary>
    public class AADRExchangRateOperatorForStore : AbstractOperator
    {
        /// <summary>
        /// Takes the operator but adds no keys to it.
        /// </summary>
        public AADRExchangRateOperatorForStore(AbstractOperator o)
        {
        }
    }
}
