/*
 * Appends three fixed translate rules to the ProcessInfo when a scheme targets a receive voucher,
 * after the rules built from the scheme's own field mappings. The first rule maps the source root
 * to the ArapMultiSettleDetails collection in the detail part. The other two are head-part
 * formulas for Currency and ExchangeRate. A bank account statement source takes its currency from
 * the statement's bank account, and every other source falls through to
 * setTranslateRuleByTOPSFWLDZC, which uses the fixed "RMB" code instead. Each rule carries the
 * scheme's Code and TranslateID, so all three are tied to the same process record.
 */
using System;
using System.Collections.Generic;
using Ufida.T.IR.DTO;
using Lanmeria.TP.EAP.Translate.DTO;

namespace Ufida.T.IR.BP
{
    class ArapReceiveVoucher : ITranslateRule
    {
        /// <summary>
        /// Called by IRReconciliationSchemeBP.saveTopTranslateRule after
        /// processInfo.TranslateRuleList has been filled with the mapped rules, so the rules added
        /// here come after them; the list must already exist.
        /// </summary>
        public void setTranslateRule(IRReconciliationSchemeDTO schemeDTO, Lanmeria.TP.EAP.Translate.DTO.ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic)
        {
            // This is an exact, case-sensitive string comparison: only this source voucher gets
            // the account-based currency, and any other value, including null, takes the
            // fixed-currency path below.
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                // Field rule: the whole source ("root", SourcePart 0) feeds the target's
                // ArapMultiSettleDetails collection in part 2, the detail part; in the
                // scheme-built rules, part 1 is the head.
                TranslateRuleInfo tranruleDetails = new TranslateRuleInfo();
                tranruleDetails.Code = schemeDTO.Code;
                tranruleDetails.SourceField = schemeDTO.FromVoucher;
                tranruleDetails.SourceFieldTitle = schemeDTO.FromVoucher;
                tranruleDetails.TargetField = "ArapMultiSettleDetails";
                tranruleDetails.TargetFieldTitle = "多结算明细";
                tranruleDetails.TargetFieldType = "DTOCollection";
                tranruleDetails.Source = "root";
                tranruleDetails.Target = "ArapMultiSettleDetails";
                tranruleDetails.SourcePart = 0;
                tranruleDetails.TargetPart = 2;
                tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Field);
                tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
                processInfo.TranslateRuleList.Add(tranruleDetails);

                // Formula rule with no source field: the expression is evaluated against the
                // source ("src") to fill the head Currency DTO from the statement's bank account.
                tranruleDetails = new TranslateRuleInfo();
                tranruleDetails.Code = schemeDTO.Code;
                (tranruleDetails as TranslateRuleInfo).SourceField = null;
                (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = null;
                (tranruleDetails as TranslateRuleInfo).TargetField = "Currency";
                (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = "币种";
                (tranruleDetails as TranslateRuleInfo).TargetFieldType = "DTO";
                (tranruleDetails as TranslateRuleInfo).Source = null;
                (tranruleDetails as TranslateRuleInfo).Target = "Currency";
                (tranruleDetails as TranslateRuleInfo).TargetPart = 1;
                (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
                (tranruleDetails as TranslateRuleInfo).Expression = "src.BankAccount.Currency";
                (tranruleDetails as TranslateRuleInfo).ExpressionDesc = "src.关联的账号.币种";
                (tranruleDetails as TranslateRuleInfo).IdprocessInfo = schemeDTO.TranslateID;
                processInfo.TranslateRuleList.Add(tranruleDetails);

                // The rate formula reads the code of the same account currency used by the
                // previous rule and asks for its rate at the current time, so the two head values
                // refer to one currency.
                tranruleDetails = new TranslateRuleInfo();
                tranruleDetails.Code = schemeDTO.Code;
                (tranruleDetails as TranslateRuleInfo).SourceField = null;
                (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = null;
                (tranruleDetails as TranslateRuleInfo).TargetField = "ExchangeRate";
                (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = "汇率";
                (tranruleDetails as TranslateRuleInfo).TargetFieldType = "Decimal";
                (tranruleDetails as TranslateRuleInfo).Source = null;
                (tranruleDetails as TranslateRuleInfo).Target = "ExchangeRate";
                (tranruleDetails as TranslateRuleInfo).TargetPart = 1;
                (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
                (tranruleDetails as TranslateRuleInfo).Expression = "bd.GetExchangeRate(src.BankAccount.Currency.Code,dt.NowTime())";
                (tranruleDetails as TranslateRuleInfo).ExpressionDesc = "bd.GetExchangeRate(src.关联的账号.币种.币种代码,dt.NowTime())";
                (tranruleDetails as TranslateRuleInfo).IdprocessInfo = schemeDTO.TranslateID;
                processInfo.TranslateRuleList.Add(tranruleDetails);
                // Returning here keeps the fixed-RMB rules below from being added as well, so
                // Currency and ExchangeRate each get only one rule.
                return;
            }
            // This path is shared by every source voucher other than the bank account statement.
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
            // Same collection rule as in the statement branch, here with whatever FromVoucher the
            // scheme names as the source field.
            TranslateRuleInfo tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            tranruleDetails.SourceField = schemeDTO.FromVoucher;
            tranruleDetails.SourceFieldTitle = schemeDTO.FromVoucher;
            tranruleDetails.TargetField = "ArapMultiSettleDetails";
            tranruleDetails.TargetFieldTitle = "多结算明细";
            tranruleDetails.TargetFieldType = "DTOCollection";
            tranruleDetails.Source = "root";
            tranruleDetails.Target = "ArapMultiSettleDetails";
            tranruleDetails.SourcePart = 0;
            tranruleDetails.TargetPart = 2;
            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Field);
            tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);

            // The currency is looked up by the fixed code "RMB" rather than read from the source,
            // so the source voucher needs no currency field.
            tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            (tranruleDetails as TranslateRuleInfo).SourceField = null;
            (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = null;
            (tranruleDetails as TranslateRuleInfo).TargetField = "Currency";
            (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = "币种";
            (tranruleDetails as TranslateRuleInfo).TargetFieldType = "DTO";
            (tranruleDetails as TranslateRuleInfo).Source = null;
            (tranruleDetails as TranslateRuleInfo).Target = "Currency";
            (tranruleDetails as TranslateRuleInfo).TargetPart = 1;
            (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
            (tranruleDetails as TranslateRuleInfo).Expression = "bd.GetCurrencyByCode(\"RMB\")";
            (tranruleDetails as TranslateRuleInfo).ExpressionDesc = "bd.GetCurrencyByCode(\"RMB\")";
            (tranruleDetails as TranslateRuleInfo).IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);

            // The rate uses the same fixed code at the current time, matching the currency rule
            // above.
            tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            (tranruleDetails as TranslateRuleInfo).SourceField = null;
            (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = null;
            (tranruleDetails as TranslateRuleInfo).TargetField = "ExchangeRate";
            (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = "汇率";
            (tranruleDetails as TranslateRuleInfo).TargetFieldType = "Decimal";
            (tranruleDetails as TranslateRuleInfo).Source = null;
            (tranruleDetails as TranslateRuleInfo).Target = "ExchangeRate";
            (tranruleDetails as TranslateRuleInfo).TargetPart = 1;
            (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
            (tranruleDetails as TranslateRuleInfo).Expression = "bd.GetExchangeRate(\"RMB\",dt.NowTime())";
            (tranruleDetails as TranslateRuleInfo).ExpressionDesc = "bd.GetExchangeRate(\"RMB\",dt.NowTime())";
            (tranruleDetails as TranslateRuleInfo).IdprocessInfo = schemeDTO.TranslateID;
            processInfo.TranslateRuleList.Add(tranruleDetails);
            #endregion
        }
    }
}
