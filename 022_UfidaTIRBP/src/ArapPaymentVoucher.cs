/*
 * Registers three translate rules on a process so that a source voucher can be converted into a
 * payment voucher. The first rule maps the source root onto the target's ArapMultiSettleDetails
 * collection, and the other two are expression rules that set Currency and ExchangeRate.
 * setTranslateRule picks the rule set from the scheme's FromVoucher. For "BankAccountStatement",
 * currency and rate come from the source record's bank account; for any other voucher the private
 * method fixes both to the currency code "RMB". Every rule carries the scheme's Code and
 * TranslateID and is appended to processInfo.TranslateRuleList.
 */
using System;
using System.Collections.Generic;
using Lanmeria.TP.EAP.Translate.DTO;
using Ufida.T.IR.DTO;
using Lanmeria.TP.EAP.Translate.DTO.SQLBuild;

namespace Ufida.T.IR.BP
{
    class ArapPaymentVoucher : ITranslateRule
    {
        /// <summary>
        /// The rules are appended, not replaced, so calling this twice for the same processInfo
        /// leaves each rule in the list twice.
        /// </summary>
        public void setTranslateRule(IRReconciliationSchemeDTO schemeDTO, ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic)
        {
            //若基础单据为银行日记账则特殊处理
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                // Field translation of the whole source master ("root") into the target
                // collection. The source side is related master-to-master and the target side
                // master-to-detail.
                TranslateRuleInfo newSourceTranslateRuleInfo = new TranslateRuleInfo
                {
                    Code = schemeDTO.Code,
                    SourceField = schemeDTO.FromVoucher,//单据名称
                    SourceFieldTitle = schemeDTO.FromVoucher,//列头
                    TargetField = "ArapMultiSettleDetails",
                    TargetFieldTitle = "多结算明细",
                    TargetFieldType = TranslateFieldVariableType.DTOCollection.ToString(),
                    Source = "root",//列头ERP
                    Target = "ArapMultiSettleDetails",
                    SourcePart = (int)TranslateFieldRelation.MasterAndMasterDTO,//基础实体关系
                    TargetPart = (int)TranslateFieldRelation.MasterAndDetailDTO,//基础实体关系
                    TranslateRuleType = (int)TranslateFuleType.FiledTranslate, //规则类
                    IdprocessInfo = schemeDTO.TranslateID
                };
                processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
                // No source field is set, so this rule takes its value only from the expression:
                // the currency of the bank account linked to the source record.
                newSourceTranslateRuleInfo = new TranslateRuleInfo
                {
                    Code = schemeDTO.Code,
                    SourceField = null,
                    SourceFieldTitle = null,
                    TargetField = "Currency",
                    TargetFieldTitle = "币种",
                    TargetFieldType = TranslateFieldVariableType.DTO.ToString(),
                    Source = null,
                    Target = "Currency",
                    TargetPart = 1,//基础实体关系
                    TranslateRuleType = (int)TranslateFuleType.ExpressionFiled, //规则类
                    Expression = "src.BankAccount.Currency",
                    ExpressionDesc = "src.关联的账号.币种",
                    IdprocessInfo = schemeDTO.TranslateID
                };
                processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
                // The rate is looked up for that same account currency's Code at dt.NowTime(),
                // that is, at conversion time. It must stay consistent with the Currency rule
                // above.
                newSourceTranslateRuleInfo = new TranslateRuleInfo
                {
                    Code = schemeDTO.Code,
                    SourceField = null,
                    SourceFieldTitle = null,
                    TargetField = "ExchangeRate",
                    TargetFieldTitle = "汇率",
                    TargetFieldType = TranslateFieldVariableType.Decimal.ToString(),
                    Source = null,
                    Target = "ExchangeRate",
                    TargetPart = 1,//基础实体关系
                    TranslateRuleType = (int)TranslateFuleType.ExpressionFiled, //规则类
                    Expression = "bd.GetExchangeRate(src.BankAccount.Currency.Code,dt.NowTime())",
                    ExpressionDesc = "bd.GetExchangeRate(src.关联的账号.币种.币种代码,dt.NowTime())",
                    IdprocessInfo = schemeDTO.TranslateID
                };
                processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
            }
            else
            {
                // Every FromVoucher other than "BankAccountStatement" lands here. The collection
                // mapping is identical and only the currency source differs.
                setTranslateRuleByTOPSFWLDZC(schemeDTO, processInfo, sourceVoucherDic, targetVoucherDic);
            }
        }

        /// <summary>
        /// 应收款，应付款自动转换单据：原单据中携带了多结算明细，这里只需要转到对应表头即可，结算方式对方单据会有默认取值规则，不用在意。
        /// </summary>
        private void setTranslateRuleByTOPSFWLDZC(IRReconciliationSchemeDTO schemeDTO, ProcessInfo processInfo, Dictionary<string, VoucherDetailsInfo> sourceVoucherDic, Dictionary<string, VoucherDetailsInfo> targetVoucherDic)
        {
            // Same multi-settlement mapping as in the bank statement branch. The source voucher's
            // settlement details are carried over whole.
            TranslateRuleInfo newSourceTranslateRuleInfo = new TranslateRuleInfo
            {
                Code = schemeDTO.Code,
                SourceField = schemeDTO.FromVoucher,//单据名称
                SourceFieldTitle = schemeDTO.FromVoucher,//列头
                TargetField = "ArapMultiSettleDetails",
                TargetFieldTitle = "多结算明细",
                TargetFieldType = TranslateFieldVariableType.DTOCollection.ToString(),
                Source = "root",//列头ERP
                Target = "ArapMultiSettleDetails",
                SourcePart = (int)TranslateFieldRelation.MasterAndMasterDTO,//基础实体关系
                TargetPart = (int)TranslateFieldRelation.MasterAndDetailDTO,//基础实体关系
                TranslateRuleType = (int)TranslateFuleType.FiledTranslate, //规则类
                IdprocessInfo = schemeDTO.TranslateID
            };
            processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
            // Currency is a fixed lookup by the code "RMB", whatever currency the source voucher
            // was in.
            newSourceTranslateRuleInfo = new TranslateRuleInfo
            {
                Code = schemeDTO.Code,
                SourceField = null,
                SourceFieldTitle = null,
                TargetField = "Currency",
                TargetFieldTitle = "币种",
                TargetFieldType = TranslateFieldVariableType.DTO.ToString(),
                Source = null,
                Target = "Currency",
                TargetPart = 1,//基础实体关系
                TranslateRuleType = (int)TranslateFuleType.ExpressionFiled, //规则类
                Expression = "bd.GetCurrencyByCode(\"RMB\")",
                ExpressionDesc = "bd.GetCurrencyByCode(\"RMB\")",
                IdprocessInfo = schemeDTO.TranslateID
            };
            processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
            // Rate for "RMB" at the current time. The code here and the code in the Currency rule
            // above must be changed together, or currency and rate will not match.
            newSourceTranslateRuleInfo = new TranslateRuleInfo
            {
                Code = schemeDTO.Code,
                SourceField = null,
                SourceFieldTitle = null,
                TargetField = "ExchangeRate",
                TargetFieldTitle = "汇率",
                TargetFieldType = TranslateFieldVariableType.Decimal.ToString(),
                Source = null,
                Target = "ExchangeRate",
                TargetPart = 1,//基础实体关系
                TranslateRuleType = (int)TranslateFuleType.ExpressionFiled, //规则类
                Expression = "bd.GetExchangeRate(\"RMB\",dt.NowTime())",
                ExpressionDesc = "bd.GetExchangeRate(\"RMB\",dt.NowTime())",
                IdprocessInfo = schemeDTO.TranslateID
            };
            processInfo.TranslateRuleList.Add(newSourceTranslateRuleInfo);
        }
    }
}
