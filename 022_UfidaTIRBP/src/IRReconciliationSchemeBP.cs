/*
 * Manages reconciliation schemes and turns a scheme's field mappings into a stored data
 * translation process. saveTopTranslateRule reads the source and target voucher field dictionaries
 * and builds one TranslateRuleInfo per live mapping. That is either a formula rule via
 * getFormulaRule and getFormulaString, or a field rule that gets name-lookup formulas for
 * string-to-DTO pairs. TranslateRuleFactory then appends the fixed rules for the target voucher
 * type, the ProcessInfo is saved through IDataTranslateService, and the saved process id is
 * written back to the scheme row. FindByCode and getVoucherInfo are standalone lookups, for a
 * scheme by its code and for a voucher's controls and columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Ufida.T.BAP.BusinessApplication.Views;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Query;
using Ufida.T.IR.BE;
using Ufida.T.IR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;

using Lanmeria.TP.EAP.Translate.DTO;
using Lanmeria.TP.EAP.Translate.Interface;


namespace Ufida.T.IR.BP
{


    public class IRReconciliationSchemeBP : BusinessEntityBpBase<IRReconciliationScheme, IRReconciliationSchemeDTO>
    {

        /// <summary>
        /// 根据方案编码获取方案信息
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public IRReconciliationSchemeDTO FindByCode(string schemeCode)
        {
            // Null or empty codes return null without touching the database.
            if(string.IsNullOrEmpty(schemeCode ))
            {
                return null;
            }
            IRReconciliationSchemeDTO dto = null;
            // Single quotes are doubled before the code is placed inside the SQL literal, so A'B
            // becomes 'A''B'; "top 1" keeps a single id even if a code repeats.
            string sql = string.Format("select top 1 id from IR_Reconciliation_Scheme where Code='{0}'", schemeCode.Replace("'", "''"));
            // findValue yields null when no scheme has the code, and that null is returned to the
            // caller as "not found".
            object value = DBSessionFactory.getDBSession().findValue(sql);
            if (value != null)
            {
                int dwInt = Convert.ToInt32(value);
                // The id is used to load the full DTO through the entity's own FindById.
                dto = (this.Be as IRReconciliationScheme).FindById(dwInt);
            }
            return dto;
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <returns>keyValuesControls:控件，key：控件唯一标识，value：控件数据传输对象LabelControlInfo;keyValuesColumns:列，key:table.列唯一标识，value:TableColumnInfo</returns>
        public Dictionary<string, object> getVoucherInfo(string voucherName)
        {
            // The result stays empty when the voucher service finds no voucher, so callers must
            // check for the two keys rather than expect them.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            var voucherInfo = ServiceFactory.getService<IVoucherService>().getVoucherInfo(voucherName);
            if (voucherInfo != null)
            {
                Dictionary<string, LabelControlInfo> keyValuesControls = new Dictionary<string, LabelControlInfo>(); //控件集合
                Dictionary<string, TableColumnInfo> keyValuesColumns = new Dictionary<string, TableColumnInfo>(); //列集合

                foreach (LabelControlInfo control in voucherInfo.LabelControls)
                {
                    // Keyed by control name; Dictionary.Add throws if two controls share a name.
                    keyValuesControls.Add(control.Name, control);
                }
                foreach (TableInfo tableInfo in voucherInfo.Tables)
                {
                    foreach (TableColumnInfo column in tableInfo.Columns)
                    {
                        // Columns are keyed as table name, dot, column name, so column C of table
                        // T becomes "T.C" and same-named columns in different tables stay apart; a
                        // repeated key throws.
                        keyValuesColumns.Add(tableInfo.Name + "." + column.Name, column);
                    }
                }
                // The two dictionaries are stored as object values under fixed keys, so callers
                // must cast them back to the types shown.
                dic.Add("keyValuesControls", keyValuesControls);
                dic.Add("keyValuesColumns", keyValuesColumns);
            }
            return dic;
        }

        /// <summary>
        /// 生成单据转换规则
        /// </summary>
        /// <param name="schemeDTO"></param>
        public void saveTopTranslateRule(IRReconciliationSchemeDTO schemeDTO)
        {
            //源单据字段
            Dictionary<string, VoucherDetailsInfo> sourceVoucherDic = IRHelper.getVoucherInfoToKeys(schemeDTO.FromVoucher) as Dictionary<string, VoucherDetailsInfo>;
            //目标单据字段
            Dictionary<string, VoucherDetailsInfo> targetVoucherDic = IRHelper.getVoucherInfoToKeys(schemeDTO.ToVoucher) as Dictionary<string, VoucherDetailsInfo>;

            //数据转换规则
            ProcessInfo processInfo = new ProcessInfo();
            processInfo.Name = schemeDTO.Name;
            processInfo.Code = schemeDTO.Code;
            // The process is saved with ProcessType 0 and ProcessStatus 1, and the voucher names
            // double as their titles.
            processInfo.ProcessType = 0;
            processInfo.SourceVoucher = schemeDTO.FromVoucher;
            processInfo.SrcVoucherTitle = schemeDTO.FromVoucher;
            processInfo.TargetVoucher = schemeDTO.ToVoucher;
            processInfo.TarVoucherTitle = schemeDTO.ToVoucher;
            processInfo.ProcessStatus = 1;
            //设置表头部分
            List<TranslateRuleInfo> transRuleList = new List<TranslateRuleInfo>();
            // Each mapping row becomes at most one rule; rows marked Deleted are skipped, so
            // removed mappings drop out of the saved process.
            foreach (IRCreateVoucherRuleDTO createVoucherRuleDTO in schemeDTO.CreateVoucherRuleDetails)
            {
                if (createVoucherRuleDTO.Status != Ufida.T.EAP.Domains.DTOStatus.Deleted)
                {
                    //目标单据字段
                    if (!targetVoucherDic.ContainsKey(createVoucherRuleDTO.TCField))    //检查目标字段
                        throw new Exception("单据转换规则保存出错:TCField不存在：" + createVoucherRuleDTO.TCField);
                    // The target field must be known for both kinds of rule, because its type and
                    // its head or detail position come from it. An unknown field aborts the whole
                    // save with an exception before anything is stored.
                    VoucherDetailsInfo tcVoucherInfo = targetVoucherDic[createVoucherRuleDTO.TCField];
                    //创建规则
                    if (createVoucherRuleDTO.IsFormula)//公式类型的
                    {
                        // Formula rows hold an expression in FromField, so their source field is
                        // not checked against the source voucher.
                        TranslateRuleInfo tranruleDetails = getFormulaRule(schemeDTO, createVoucherRuleDTO, tcVoucherInfo);
                        transRuleList.Add(tranruleDetails);
                        continue;
                    }
                    else
                    {
                        //源单据字段
                        if (!sourceVoucherDic.ContainsKey(createVoucherRuleDTO.FromField))   //检查来源字段
                            throw new Exception("单据转换规则保存出错:FromField不存在：" + createVoucherRuleDTO.FromField);
                        // Field rule: the source field has already been checked against the source
                        // voucher, and Source and Target repeat the two field names.
                        TranslateRuleInfo tranruleDetails = new TranslateRuleInfo();
                        tranruleDetails.Code = schemeDTO.Code;
                        (tranruleDetails as TranslateRuleInfo).SourceField = createVoucherRuleDTO.FromField;
                        (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = createVoucherRuleDTO.FromName;
                        (tranruleDetails as TranslateRuleInfo).TargetField = createVoucherRuleDTO.TCField;
                        (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = createVoucherRuleDTO.TCName;
                        (tranruleDetails as TranslateRuleInfo).TargetFieldType = tcVoucherInfo.FieldType;
                        (tranruleDetails as TranslateRuleInfo).Source = createVoucherRuleDTO.FromField;
                        (tranruleDetails as TranslateRuleInfo).Target = createVoucherRuleDTO.TCField;

                        // Head fields go to part 1 and detail fields to part 2, the same split
                        // that getFormulaRule uses.
                        if (tcVoucherInfo.IsHead)
                        {
                            tranruleDetails.TargetPart = 1;
                        }
                        else
                        {
                            tranruleDetails.TargetPart = 2;
                        }
                        if (createVoucherRuleDTO.IsFormula)
                        {
                            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
                        }
                        else
                        {
                            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Field);
                            // Field rules read from source part 1.
                            tranruleDetails.SourcePart = 1;
                        }

                        //源字段是字符串类型的，目标型是DTO类型的
                        if (sourceVoucherDic[createVoucherRuleDTO.FromField].FieldType.ToLower() == "string"
                            && targetVoucherDic[createVoucherRuleDTO.TCField].FieldType.ToLower() == "dto")
                        {
                            // For a string source mapped onto a DTO target, the rule becomes a
                            // formula that looks the DTO up by the source text. With FromField
                            // String21 and a PartnerDTO target, Expression becomes
                            // bd.GetPartnerByName(src.String21).
                            switch (targetVoucherDic[createVoucherRuleDTO.TCField].RefDTOName as string)
                            {
                                case "PartnerDTO":
                                    tranruleDetails.Expression = "bd.GetPartnerByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "PersonDTO":
                                    tranruleDetails.Expression = "bd.GetPersonByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "DepartmentDTO":
                                    tranruleDetails.Expression = "bd.GetDepartmentByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "VoucherTypeDTO":
                                    tranruleDetails.Expression = "bd.GetVoucherTypeByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "BankAccountDTO":
                                    tranruleDetails.Expression = "bd.GetBankAccountByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "CurrencyDTO":
                                    tranruleDetails.Expression = "bd.GetCurrencyByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "IncomeDTO":
                                    // IncomeDTO gets no lookup expression, and DTO names not
                                    // listed leave Expression as it was.
                                    tranruleDetails.Expression = null;
                                    break;
                                case "BusiTypeDTO":
                                    tranruleDetails.Expression = "bd.GetBusiTypeByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                case "WarehouseDTO":
                                    tranruleDetails.Expression = "bd.GetWarehouseByName(src." + createVoucherRuleDTO.FromField + ")";
                                    break;
                                default:
                                    break;
                            }
                            // This switch to Formula applies to every string-to-DTO pair,
                            // whichever case above matched.
                            tranruleDetails.TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
                        }

                        tranruleDetails.CreatedTime = DateTime.Now;
                        tranruleDetails.CreatedBy = null;
                        // IdprocessInfo takes the scheme's current TranslateID, the value that
                        // callbackSchemeForTopInfo wrote back on an earlier save.
                        tranruleDetails.IdprocessInfo = schemeDTO.TranslateID;
                        transRuleList.Add(tranruleDetails);
                    }
                }
            }
            // The mapped rules are placed first, so the fixed rules appended next come after them.
            processInfo.TranslateRuleList = transRuleList;
            // The factory picks the fixed rule set by ToVoucher and throws for any other target,
            // which ends the save before SaveProcessInfo is reached.
            TranslateRuleFactory.GetInatnce(schemeDTO).setTranslateRule(schemeDTO, processInfo, sourceVoucherDic, targetVoucherDic);
            IDataTranslateService dataTranslateService = ServiceFactory.getService<IDataTranslateService>();
            try
            {
                // The process and all its rules are stored in this one call.
                dataTranslateService.SaveProcessInfo(processInfo);
            }
            catch (Exception ex)
            {
                // Only the message of the failure is carried into the new exception, after a fixed
                // prefix.
                throw new Exception("单据转换规则保存出错：" + ex.Message);
            }
            //记录单据转换方案编码
            callbackSchemeForTopInfo(processInfo, schemeDTO);
        }


        /// <summary>
        /// 获取转换规则中的公式
        /// </summary>
        /// <param name="schemeDTO"></param>
        /// <param name="createVoucherRuleDTO"></param>
        /// <param name="voucherDetailsInfo"></param>
        /// <returns></returns>
        private TranslateRuleInfo getFormulaRule(IRReconciliationSchemeDTO schemeDTO, IRCreateVoucherRuleDTO createVoucherRuleDTO, VoucherDetailsInfo voucherDetailsInfo)
        {
            // Builds a formula rule for one mapping. It has no source field, takes its target
            // name, type and head or detail part from the target field, and its expression is
            // converted from the front-end formula text.
            TranslateRuleInfo tranruleDetails = new TranslateRuleInfo();
            tranruleDetails.Code = schemeDTO.Code;
            (tranruleDetails as TranslateRuleInfo).SourceField = null;
            (tranruleDetails as TranslateRuleInfo).SourceFieldTitle = null;
            (tranruleDetails as TranslateRuleInfo).TargetField = createVoucherRuleDTO.TCField;
            (tranruleDetails as TranslateRuleInfo).TargetFieldTitle = createVoucherRuleDTO.TCName;
            (tranruleDetails as TranslateRuleInfo).TargetFieldType = voucherDetailsInfo.FieldType;
            (tranruleDetails as TranslateRuleInfo).Source = null;
            (tranruleDetails as TranslateRuleInfo).Target = createVoucherRuleDTO.TCField;
            if (voucherDetailsInfo.IsHead)
            {
                (tranruleDetails as TranslateRuleInfo).TargetPart = 1;
            }
            else
            {
                (tranruleDetails as TranslateRuleInfo).TargetPart = 2;
            }
            // This method is called from saveTopTranslateRule only when IsFormula is true, so the
            // Formula type is the one set on that path.
            if (createVoucherRuleDTO.IsFormula)
            {
                (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Formula);
            }
            else
            {
                (tranruleDetails as TranslateRuleInfo).TranslateRuleType = Convert.ToInt32(TranslateRuleType.Field);
                (tranruleDetails as TranslateRuleInfo).SourcePart = 1;
            }
            (tranruleDetails as TranslateRuleInfo).Expression = getFormulaString(createVoucherRuleDTO.FromField);
            (tranruleDetails as TranslateRuleInfo).ExpressionDesc = (tranruleDetails as TranslateRuleInfo).Expression;
            (tranruleDetails as TranslateRuleInfo).CreatedTime = DateTime.Now;
            (tranruleDetails as TranslateRuleInfo).CreatedBy = null;
            // ExpressionDesc holds the same converted text as Expression, and the caller adds the
            // rule to the list unchanged.
            return tranruleDetails;
        }

        /// <summary>
        /// 分析前端拼接的公式字符
        /// 公式实例：{ITEM_20160616120002|88|57397#商品名称}+{ITEM_20160616120002|88|57397#商品名称}
        /// 分析完毕后：src.String21+src.String35
        /// </summary>
        /// <param name="fromField"></param>
        /// <returns></returns>
        private string getFormulaString(string fromField)
        {
            // IRHelper.SplitField returns field keys mapped to text, and each entry is written as
            // "src." plus the key plus the value, so the value must carry whatever follows that
            // field, such as an operator. The documented result "src.String21+src.String35" comes
            // from String21 mapped to "+" and String35 mapped to empty text.
            Dictionary<string, string> formulaDic = IRHelper.SplitField(fromField);
            StringBuilder formulaStrBuilder = new StringBuilder();
            foreach (string item in formulaDic.Keys)
            {
                formulaStrBuilder.Append("src.");
                formulaStrBuilder.Append(item);
                formulaStrBuilder.Append(formulaDic[item]);
            }
            return formulaStrBuilder.ToString();
        }

        /// <summary>
        /// 回写转换方案编码
        /// </summary>
        /// <param name="processInfo"></param>
        private void callbackSchemeForTopInfo(ProcessInfo processInfo, IRReconciliationSchemeDTO schemeDTO)
        {
            // Writes the saved process id into TranslateID and copies the scheme row's own Code
            // into TranslateCode, linking the scheme to the process saved just before;
            // processInfo.ID must already hold that id. Both ids are numbers formatted directly
            // into the statement.
            string updateTransSql = string.Format(@"update
	                                        IR_Reconciliation_Scheme
                                        set
	                                        TranslateCode=Code,
	                                        TranslateID={0}
                                        where
	                                        ID={1}", processInfo.ID, schemeDTO.ID);
            DBSessionFactory.getDBSession().executeNonQuery(updateTransSql);
        }
        /// <summary>
        /// 给明细表添加转换规则-暂时不需要(可能会存在问题)
        /// </summary>
        private void addTranslateRuleForDetails()
        {

        }

    }
}
