/*
 * Supplies the driver salary accounting rule setting's names, column list and extra checks to the
 * generic ScoreMatchingRuleSettingBP base through overrides: module code, template, DTO name,
 * table, function code and the value field. CheckData, BatchCheckData and CheckBatchUpdateValue
 * add multiplier rules, and the first two call the base version first. TransferErrCode maps eight
 * PBC error codes of the base to WL codes with the same number. Paged results from the base are
 * changed in place so that voucher state names show the audited labels used by this module.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.WL.BE;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Ufida.T.PBC.DTO;
using Ufida.T.BAP.Base.Util;
using Ufida.T.BAP.Base.I;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.BP;
using Ufida.T.EAP.Dal;

namespace Ufida.T.WL.BP
{
    /// <summary>
    /// 司机工资计算规则设置
    /// </summary>
    public class DriverSalaryAccountingRuleSettingBP : ScoreMatchingRuleSettingBP<DriverSalaryAccountingRuleSetting, DriverSalaryAccountingRuleSettingDTO,DriverSalaryAccountingRuleSettingWeiDuList>
    {
        /// <summary>
        /// Module code returned by GetModleCode and also written as the subsystem in
        /// GetScenarioParm, so changing it affects both.
        /// </summary>
        private string modleCode = "WL";

        //单据模版名称
        private string templateName = "DriverSalaryAccountingRuleSetting";

        /// <summary>
        /// DTO name; it is the same text as the table alias that qualifies the rule's own columns
        /// in defaultSelectSql.
        /// </summary>
        private string dtoName = "DriverSalaryAccountingRuleSettingDTO";

        //单据模版对应的表名
        private string tableName = "WL_DriverSalaryAccountingRuleSetting";

        //单据模版对应的功能编码
        private string bizCode = "WL30";

        /// <summary>
        /// Name of the value column returned by GetValueFieldName. Only the signed-quantity
        /// multiplier is named here, although AbnormalSignedQuantityMultiplier is checked alongside
        /// it in CheckData and BatchCheckData.
        /// </summary>
        private string valueFieldName = "SignedQuantityMultiplier";

        /// <summary>
        /// A column list only, with no SELECT or FROM. Besides the rule's own columns it reads from
        /// the aliases LogisticsStatus, SignedResason, Driver and VoucherState, so a query using it
        /// needs joins under exactly those aliases. Joined columns come back as Alias_field, for
        /// example Driver_Code. The VoucherState CASE shows code '00' as an empty name, '01' as
        /// '已审', and any other code as NULL because there is no ELSE.
        /// </summary>
        private string defaultSelectSql = " [DriverSalaryAccountingRuleSettingDTO].id                         AS ID\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Code]                     AS [Code]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Name]                     AS [Name]                \r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Ts]                       AS [Ts]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Updated]                  AS [Updated]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[UpdatedBy]                AS [UpdatedBy]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[CreatedTime]              AS [CreatedTime]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[IdentifyCode]             AS [IdentifyCode]\r\n" +
            "\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[LogisticsStatus]          AS [LogisticsStatus]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[SignedResason]            AS [SignedResason]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[IdDriver]                 AS [IdDriver]\r\n" +
            "\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[SignedQuantityMultiplier]       AS [SignedQuantityMultiplier]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[AbnormalSignedQuantityMultiplier]       AS [AbnormalSignedQuantityMultiplier]\r\n" +
            "\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[BeginDate]                AS [BeginDate]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[EndDate]                  AS [EndDate]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Memo]                     AS [Memo]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Disabled]                 AS [Disabled]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Maker]                    AS [Maker]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[MakerId]                  AS [MakerId]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[MadeDate]                 AS [MadeDate]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[VoucherState]             AS [VoucherState]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[Auditor]                  AS [Auditor]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[AuditorId]                AS [AuditorId]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[AuditedDate]              AS [AuditedDate]\r\n" +
            "            ,[DriverSalaryAccountingRuleSettingDTO].[LatestModifiedDate]       AS [LatestModifiedDate]\r\n" +
            "            \r\n" +
            "            ,[LogisticsStatus].ID                             AS LogisticsStatus_id\r\n" +
            "            ,[LogisticsStatus].Name                           AS LogisticsStatus_name\r\n" +
            "            ,[LogisticsStatus].Code                           AS LogisticsStatus_code\r\n" +
            "            ,[SignedResason].[name]                               AS SignedResason_Name\r\n" +
            "            ,[SignedResason].[id]                                 AS SignedResason_ID\r\n" +
            "            ,[SignedResason].[code]                               AS SignedResason_Code\r\n" +
            "\r\n" +
            "            ,[Driver].[name]                                    AS Driver_Name\r\n" +
            "            ,[Driver].[id]                                      AS Driver_ID\r\n" +
            "            ,[Driver].[code]                                    AS Driver_Code\r\n" +
            "\r\n" +
            "            ,[VoucherState].ID                                  AS VoucherState_id\r\n" +
            "            ,CASE [VoucherState].Code WHEN '00' THEN '' WHEN '01' THEN '已审' END       AS VoucherState_name\r\n" +
            "            ,[VoucherState].Code                                AS VoucherState_code\r\n" +
            "            ";


        #region  重写积分匹配规则通用方法

        public override string GetModleCode()
        {
            return modleCode;
        }
        public override string GetTemplateName()
        {
            return templateName;
        }
        public override string GetDtoName()
        {
            return dtoName;
        }
        public override string GetTableName()
        {
            return tableName;
        }
        public override string GetBizCode()
        {
            return bizCode;
        }
        /// <summary>
        /// Returns the column list as it stands; see defaultSelectSql for the joins it expects.
        /// </summary>
        public override string GetDefaultSelectSql()
        {
            return defaultSelectSql;
        }
        public override string GetValueFieldName()
        {
            return valueFieldName;
        }
        /// <summary>
        /// Overwrites all three ref parameters whatever the caller passed in: subsystem "WL",
        /// module "WL30" (the bizCode) and scenario "FindDetail".
        /// </summary>
        protected override void GetScenarioParm(ref string subSystem, ref string module, ref string scenario)
        {
            //特殊个性化处理
            subSystem = modleCode;
            module = bizCode;
            scenario = "FindDetail";
        }
        #endregion

        #region 重写检查方法
        /// <summary>
        /// Runs the base checks first, then the multiplier rules below. The first failure throws
        /// BusinessException and skips the later checks.
        /// </summary>
        public override void CheckData(DriverSalaryAccountingRuleSettingDTO dto)
        {
            base.CheckData(dto);
            //签收数量乘数和异常签收数量乘数不能全为0
            if (dto.SignedQuantityMultiplier == 0 && dto.AbnormalSignedQuantityMultiplier == 0)
            {
                // Only both being zero is rejected; a rule with one multiplier at zero and the
                // other non-zero passes.
                throw new BusinessException("WL_DriverSalaryAccountingRuleSetting_00028");
            }

            // The digit limit is a literal here rather than a call to GetIntegeration. Changing
            // the limit therefore means editing both this line and GetIntegeration, which
            // CheckBatchUpdateValue reads.
            string integeration = "9";
            // max is 10^9 = 1,000,000,000. A multiplier of 999999999.99 passes and 1000000000 is
            // rejected; negative values are not checked here.
            double max = Math.Pow(10, double.Parse(integeration));
            if ((Double)dto.SignedQuantityMultiplier >= max)
            {
                throw new BusinessException("WL_DriverSalaryAccountingRuleSetting_00019", dto.SignedQuantityMultiplier.ToString());
            }
            if ((Double)dto.AbnormalSignedQuantityMultiplier >= max)
            {
                throw new BusinessException("PBC_DriverSalaryAccountingRuleSetting_00020", dto.AbnormalSignedQuantityMultiplier.ToString());
            }
        }
        /// <summary>
        /// Maps eight error codes of the base to the same number under the
        /// WL_DriverSalaryAccountingRuleSetting prefix. For example,
        /// PBC_ScoreMatchingRuleSetting_00013 becomes WL_DriverSalaryAccountingRuleSetting_00013.
        /// Any other code, such as PBC_ScoreMatchingRuleSetting_00006, is returned unchanged.
        /// </summary>
        protected override string TransferErrCode(string errCode)
        {
            switch (errCode)
            {
                case "PBC_ScoreMatchingRuleSetting_00001":
                    return "WL_DriverSalaryAccountingRuleSetting_00001";
                case "PBC_ScoreMatchingRuleSetting_00009":
                    return "WL_DriverSalaryAccountingRuleSetting_00009";
                case "PBC_ScoreMatchingRuleSetting_00010":
                    return "WL_DriverSalaryAccountingRuleSetting_00010";
                case "PBC_ScoreMatchingRuleSetting_00013":
                    return "WL_DriverSalaryAccountingRuleSetting_00013";
                case "PBC_ScoreMatchingRuleSetting_00014":
                    return "WL_DriverSalaryAccountingRuleSetting_00014";
                case "PBC_ScoreMatchingRuleSetting_00015":
                    return "WL_DriverSalaryAccountingRuleSetting_00015";
                case "PBC_ScoreMatchingRuleSetting_00016":
                    return "WL_DriverSalaryAccountingRuleSetting_00016";
                case "PBC_ScoreMatchingRuleSetting_00017":
                    return "WL_DriverSalaryAccountingRuleSetting_00017";

                default:
                    return errCode;
            }
        }
        /// <summary>
        /// Base batch checks run first. Then each multiplier on the dimension list must be
        /// non-null, and each failure raises the same 00006 code with a bracketed field label as
        /// its argument. Zero is accepted here, unlike CheckData, where both multipliers being zero
        /// is rejected.
        /// </summary>
        public override void BatchCheckData(DriverSalaryAccountingRuleSettingWeiDuList weiDuList)
        {
            base.BatchCheckData(weiDuList);
            if (weiDuList.SignedQuantityMultiplier == null)
            {
                throw new BusinessException("PBC_ScoreMatchingRuleSetting_00006", "[签收数量乘数]");
            }
            if (weiDuList.AbnormalSignedQuantityMultiplier == null)
            {
                throw new BusinessException("PBC_ScoreMatchingRuleSetting_00006", "[异常签收数量乘数]");
            }
        }
        #endregion

        /// <summary>
        /// Adds nothing to the base preparation.
        /// </summary>
        public override void PrepareDto(DriverSalaryAccountingRuleSettingDTO dto)
        {
            base.PrepareDto(dto);
        }
        #region  重写积分匹配规则公开方法

        /// <summary>
        /// 检查批量插入方法
        /// </summary>
        /// <param name="dto">The dto.</param>
        public override bool CheckInsertForBatchInsert(DriverSalaryAccountingRuleSettingDTO dto)
        {
            // Accepts every DTO for batch insert without inspecting it.
            return true;
        }

        public override string GetIntegeration()
        {
            // Ten to the power of this digit count is the exclusive upper bound enforced in
            // CheckBatchUpdateValue.
            return "9";
        }
        public override string GetPrecision()
        {
            // Returned as text, like the digit count; nothing in this class reads it.
            return "2";
        }
        /// <summary>
        /// A null result is rejected with the general 数量乘数 label. A non-null value must stay below
        /// 10 to the power of GetIntegeration(), which with the current "9" means below
        /// 1,000,000,000.
        /// </summary>
        public override void CheckBatchUpdateValue(decimal? result)
        {
            if (result == null)
            {
                throw new BusinessException("PBC_ScoreMatchingRuleSetting_00006", "[数量乘数]");
            }
            string integeration = GetIntegeration();
            double max = Math.Pow(10, double.Parse(integeration));
            // The decimal is compared as a double. For example, 999999999.99 passes, while
            // 1000000000 throws with the value as the message argument.
            if ((double)result.Value >= max)
            {
                throw new BusinessException("WL_DriverSalaryAccountingRuleSetting_00019", result.ToString());
            }
        }

        /// <summary>
        /// 获取分页数据
        /// 格式化单据状态。
        /// </summary>
        /// <param name="Action">The action.</param>
        /// <param name="beginIndex">The begin index.</param>
        /// <param name="endIndex">The end index.</param>
        /// <param name="totalCount">The total count.</param>
        /// <returns></returns>
        public override IList<DriverSalaryAccountingRuleSettingDTO> GetPagingData(
            string Action, int beginIndex, int endIndex, out int totalCount)
        {
            // The base fills the list and totalCount. The loop below changes each DTO's
            // VoucherState object in place, so the same list instance is returned with the renamed
            // states.
            IList<DriverSalaryAccountingRuleSettingDTO> list =
                base.GetPagingData(Action, beginIndex, endIndex, out totalCount);
            foreach (var dto in list)
            {
                FormatVoucherState(dto.VoucherState);
            }
            return list;
        }

        /// <summary>
        /// 格式化单据状态。
        /// </summary>
        /// <param name="voucherState">要格式化的voucherState.</param>
        private void FormatVoucherState(EnumItem voucherState)
        {
            // DTOs without a voucher state are left as they are.
            if (voucherState == null)
            {
                return;
            }

            // Only two names are rewritten: "未审" becomes an empty string and "生效" becomes "已审".
            // Any other name is kept.
            if (voucherState.Name == "未审")
            {
                voucherState.Name = string.Empty;
            }
            else if (voucherState.Name == "生效")
            {
                voucherState.Name = "已审";
            }
        }
        #endregion
    }
}
