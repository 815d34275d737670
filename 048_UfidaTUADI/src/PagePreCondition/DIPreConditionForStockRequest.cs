/*
 * Validates the stock request voucher page: an incoming code of ST1030, matched
 * case-insensitively, is rewritten to DI15 before the base VoucherPreCondition check runs, and
 * other codes pass through.
 */
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using System;

namespace Ufida.T.UA.DI.PagePreCondition
{
    internal class DIPreConditionForStockRequest : VoucherPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {

            if (code.Equals("ST1030", StringComparison.OrdinalIgnoreCase))      // ERP的备货请求单
                code = "DI15";
            base.Validate(url, code, functionCodes, pars);
        }
    }
}
