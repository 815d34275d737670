/*
 * Chooses the fixed translate rule set for a scheme by its target voucher name: receive, payment
 * and expense vouchers each get their own ITranslateRule, and any other name throws.
 */
using System;
using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    class TranslateRuleFactory
    {
        public static ITranslateRule GetInatnce(IRReconciliationSchemeDTO schemeDTO)
        {
            if(schemeDTO.ToVoucher== "ArapReceiveVoucher")
            {
                return new ArapReceiveVoucher();
            }
            else if (schemeDTO.ToVoucher == "ArapPaymentVoucher")
            {
                return new ArapPaymentVoucher();
            }
            else if (schemeDTO.ToVoucher == "ExpenseVoucher")
            {
                return new ExpenseVoucher();
            }
            else
            {
                throw new Exception("单据规则转换工厂异常!");
            }
        }
    }
}
