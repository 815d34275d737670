/*
 * Appends the fixed translate rules for an expense voucher target to a ProcessInfo that already
 * holds the scheme's mapped rules. The source root feeds the target's Details collection in part
 * 2. The head Currency and ExchangeRate are formulas on the fixed "RMB" code, whatever the source
 * voucher is. All three rules carry the scheme's Code and TranslateID.
 */
using System;
using System.Collections.Generic;
using Ufida.T.IR.DTO;
using Lanmeria.TP.EAP.Translate.DTO;

namespace Ufida.T.IR.BP
{
    class ExpenseVoucher : ITranslateRule
    {
        /// <summary>
        /// Unlike the receive voucher rule, there is no branch on the source voucher here; every
        /// scheme gets the same three rules.
        /// </summary>
        public void setTranslateRule(IRReconciliationSchemeDTO schemeDTO,ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic)
        {
            setTranslateRuleByTOPSFWLDZC(schemeDTO, processInfo, sourceVoucherDic, targetVoucherDic);
        }
        /// <summary>
        /// 转换规则--税费往来对账方案(转换到账单)
        /// </summary>
        /// <param name="schemeDTO"></param>
        /// <param name="processInfo"></param>
        /// <param name="sourceVoucherDic"></param>
        /// <param name="targetVoucherDic"></param>
        private void setTranslateRuleByTOPSFWLDZC(IRReconciliationSchemeDTO schemeDTO, ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic)
        {
            #region 转换规则
            // Same shape as the receive voucher's collection rule but targeting "Details":
            // SourcePart 0 with Source "root" passes the whole source document, and TargetPart 2
            // places it in the detail part.
            TranslateRuleInfo tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            tranruleDetails.SourceField = schemeDTO.FromVoucher;
            tranruleDetails.SourceFieldTitle = schemeDTO.FromVoucher;
            tranruleDetails.TargetField = "Details";
            tranruleDetails.TargetFieldTitle = "多结算明细";
            tranruleDetails.TargetFieldType = "DTOCollection";
            tranruleDetails.Source = "root";
            tranruleDetails.Target = "Details";
            tranruleDetails.SourcePart = 0;
            tranruleDetails.TargetPart = 2;
            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Field);
            tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);

            // Formula rules leave SourceField and Source null because the expression itself
            // supplies the value.
            tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            tranruleDetails.SourceField = null;
            tranruleDetails.SourceFieldTitle = null;
            tranruleDetails.TargetField = "Currency";
            tranruleDetails.TargetFieldTitle = "币种";
            tranruleDetails.TargetFieldType = "DTO";
            tranruleDetails.Source = null;
            tranruleDetails.Target = "Currency";
            tranruleDetails.TargetPart = 1;
            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
            tranruleDetails.Expression = "bd.GetCurrencyByCode(\"RMB\")";
            tranruleDetails.ExpressionDesc = "bd.GetCurrencyByCode(\"RMB\")";
            tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);

            // The expression is stored as text, so dt.NowTime() is the time at which it is
            // evaluated, not the time this rule is built.
            tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            tranruleDetails.SourceField = null;
            tranruleDetails.SourceFieldTitle = null;
            tranruleDetails.TargetField = "ExchangeRate";
            tranruleDetails.TargetFieldTitle = "汇率";
            tranruleDetails.TargetFieldType = "Decimal";
            tranruleDetails.Source = null;
            tranruleDetails.Target = "ExchangeRate";
            tranruleDetails.TargetPart = 1;
            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
            tranruleDetails.Expression = "bd.GetExchangeRate(\"RMB\",dt.NowTime())";
            tranruleDetails.ExpressionDesc = "bd.GetExchangeRate(\"RMB\",dt.NowTime())";
            tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);
            #endregion
        }
    }
}
