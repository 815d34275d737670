/*
 * Account-option and audit-setting operators record metadata changes in public list fields and SQL
 * in OptionOperatorSqls; Apply passes each non-empty list to MetaDataProcessor.Apply under its
 * field name. AccountOptionDispatcher finds plugin validators and operators for an option by
 * matching their class names against the option name. It validates, runs each bound operator,
 * collects their SQL and executes it in one transaction. Plugins in the logistics namespace see a
 * status recomputed from the option value instead of the caller's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.BAP.BusinessApplication.AccountOption
{
    /// <summary>选项/功能启用、审核设置的操作所登记的元数据（显隐、精度、菜单、权限...）；Apply 交给 MetaDataProcessor（记日志的替身）</summary>
    public class BaseOperator
    {
        /// <summary>
        /// Each list reaches MetaDataProcessor under its field name, so renaming a field changes
        /// what the processor receives.
        /// </summary>
        public List<string> VouchersAndPropertyByVisibility = new List<string>(), VoucherDetailsPropertyByVisibility = new List<string>(),
            VoucherDetailsDecimalByPrecision = new List<string>(), VoucherDetailsDecimalByIntegerLength = new List<string>(), VoucherDecimalPropertyByPrecision = new List<string>(),
            ColumnSetSolutionsAndColumnByVisibity = new List<string>(), ColumnDecimalPropertyByPrecision = new List<string>(), ColumnDecimalPropertyByIntegerLength = new List<string>(),
            FilterConditionVisibilityByFieldName = new List<string>(), FilterConditionIntegerLengthByFieldName = new List<string>(), FilterConditionPrecisionByFieldName = new List<string>(),
            FilterConditionRefCategoryTreeVisiblityByFieldName = new List<string>(), FilterConditionHaveAuditByFieldName = new List<string>(), FilterConditionHaveNotAuditByFieldName = new List<string>(),
            ReportPropertyVisibility = new List<string>(), ReportPropertyPrecision = new List<string>(), ReportGroupVisibility = new List<string>(),
            ToolBarButtonVisibility = new List<string>(), ToolBarButtonByVisibility = new List<string>(), VoucherTypeVisibility = new List<string>(),
            MenuCode = new List<string>(), MenuTreeVisibilityByID = new List<string>(), PrivilegeVisibilityByCode = new List<string>(), VoucherNamesInVoucherDesignPage = new List<string>(),
            EditableTableColumnVisibilityByID = new List<string>(), AddMarketingOrganCodeToCodeRule = new List<string>();
        public List<SetEnumItemVisibleByIDPara> EnumItemVisibleByIDParaList = new List<SetEnumItemVisibleByIDPara>();
        public List<SetGridColumnFieldPrecisionByNamePara> EditableTableColumnPrecisionList = new List<SetGridColumnFieldPrecisionByNamePara>();
        /// <summary>
        /// Parameter lists pass through Apply like the string lists, but the voucher-code prefix
        /// filter never removes them, because it applies only to strings.
        /// </summary>
        public List<SetFunPopedomVisibilityByNamePara> SetFunPopedomVisibilityByNameParaList = new List<SetFunPopedomVisibilityByNamePara>();
        /// <summary>
        /// Being internal, this field is skipped by Apply's GetFields, which returns only public
        /// fields, so the SQL never reaches MetaDataProcessor.
        /// </summary>
        internal readonly List<string> OptionOperatorSqls = new List<string>();

        /// <summary>要改数据的语句：由分派在当前账套库执行</summary>
        public void SetOptionOperatorSql(string sql)
        {
            // Null or blank entries are kept here; the dispatcher drops them only when it
            // executes.
            OptionOperatorSqls.Add(sql);
        }

        /// <summary>把登记的元数据连同设置（选项值、是否审核）交给 MetaDataProcessor；给了单据编码时只交以“编码:”开头的项</summary>
        protected void Apply(object setting, string voucherCode = null)
        {
            // Reflects over BaseOperator's public fields rather than the runtime type's, so public
            // list fields declared in a subclass are not applied.
            foreach (var f in typeof(BaseOperator).GetFields())
            {
                // Example: with voucherCode "A01", the string "A01:Price" is kept, "A02:Price" is
                // dropped and a parameter object is kept; with a null voucherCode every item is
                // kept.
                var list = ((System.Collections.IEnumerable)f.GetValue(this)).Cast<object>().Where(i => voucherCode == null || !(i is string) || ((string)i).StartsWith(voucherCode + ":")).ToList();
                // Empty lists are skipped, so the processor is called only for fields that have
                // entries.
                if (list.Count > 0) MetaDataProcessor.Apply(f.Name, list, setting);
            }
        }
    }

    /// <summary>账套选项（功能启用）的操作：选项改变后调用；派生类登记元数据，base.Operate 按选项值应用</summary>
    public abstract class AbstractOperator : BaseOperator
    {
        protected AbstractOperator()
        {
        }

        /// <summary>*For* 子类：把元数据登记到父操作 o 上</summary>
        protected AbstractOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Derived operators record their metadata and then call this; a null DTO gives a null
        /// setting.
        /// </summary>
        public virtual void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            Apply(accountInfoDTO == null ? null : accountInfoDTO.Value);
        }
    }

    /// <summary>
    /// 选项改变的分派：程序里按类名约定绑定到选项的操作与校验——类名为 [模块前缀 AADR、PR、LM 或 Concrete] + 选项名（或模块编码、去掉 Is 的名）
    /// [+ Operator/Oprator/Operato/Control/FuncEnable/Validator/Vaildate]（功能启用类可带 Enable/FunctionEnable）。带参数构造的 *For* 子类由父类经 UaUtil 创建。
    /// </summary>
    public static class AccountOptionDispatcher
    {
        // 功能启用选项名 → 插件类名里的模块编码
        static readonly Dictionary<string, string> Modules = new Dictionary<string, string> { { "Member", "ME" }, { "Retail", "RE" }, { "NewRetail", "NewRE" }, { "Promotion", "PR" }, { "Distribution", "DI" }, { "Stock", "ST" } };

        public static bool Binds(Type t, string option)
        {
            string code;
            var keys = new List<string> { option };
            if (Modules.TryGetValue(option, out code)) keys.Add(code);
            // The length check stops a bare "Is" from adding an empty key, which would match class
            // names made only of a prefix and a suffix.
            if (option.StartsWith("Is") && option.Length > 2) keys.Add(option.Substring(2));
            // Example: for option "Stock" the keys are "Stock" and "ST", so "StockValidator",
            // "AADRSTOperator" and "ConcreteStock" match, while "StockHelper" does not; ^ and $
            // force the whole class name to match, and Regex.Escape keeps the key literal.
            return keys.Any(k => Regex.IsMatch(t.Name, "^(AADR|PR|LM|Concrete)?" + Regex.Escape(k) + "(FunctionEnable|Enable)?(Operator|Oprator|Operato|Control|FuncEnable|Validator|Vaildate)?$"));
        }

        /// <summary>
        /// 插件所测的状态：物流（049，Ufida.T.UA.LM）的插件测自己的一套——开启或改值 Modified，停用的功能（Del）与关掉的“在用”开关（…InUse）NoUse，
        /// 关掉的别的选项 Deleted；别的插件照给平台的状态
        /// </summary>
        static DataStatus StatusOf(Type plugin, AccInformationDTO accInfo, DataStatus dataStatus)
        {
            // A type in the global namespace has a null Namespace and also gets the caller's
            // status.
            if (plugin.Namespace == null || !plugin.Namespace.StartsWith("Ufida.T.UA.LM")) return dataStatus;
            // Any value other than empty or "0" counts as on, so "1" or "5" gives Modified.
            if (!string.IsNullOrEmpty(accInfo.Value) && accInfo.Value != "0") return DataStatus.Modified;
            // Example: value "0" with status Del gives NoUse; value "0" with status Modify on an
            // option named "XInUse" also gives NoUse; value "0" with Modify on any other name
            // gives Deleted.
            return dataStatus == DataStatus.Del || accInfo.Name.EndsWith("InUse") ? DataStatus.NoUse : DataStatus.Deleted;
        }

        /// <summary>校验：绑定到该选项的校验有一个不通过就拒绝（BusinessException）</summary>
        public static void Validate(AccInformationDTO accInfo, DataStatus dataStatus)
        {
            // Plugins.Of filters by class name, so only validators bound to this option run; the
            // exception message names the option and the failing class.
            foreach (IOptionValidator v in Plugins.Of<IOptionValidator>(t => Binds(t, accInfo.Name)))
                if (!v.Validate(accInfo, StatusOf(v.GetType(), accInfo, dataStatus)))
                    throw new BusinessException(accInfo.Name + ": " + v.GetType().Name);
        }

        /// <summary>操作：绑定到该选项的操作 Operate，再把它们交来的语句在当前账套库的一个事务里执行</summary>
        public static void Operate(AccInformationDTO accInfo, DataStatus dataStatus)
        {
            // SQL from all operators is collected first and executed only after every Operate has
            // returned, so an exception in any Operate executes none of it.
            List<string> sqls = new List<string>();
            foreach (AbstractOperator o in Plugins.Of<AbstractOperator>(t => Binds(t, accInfo.Name)))
            {
                o.Operate(accInfo, StatusOf(o.GetType(), accInfo, dataStatus));
                sqls.AddRange(o.OptionOperatorSqls);
            }
            // Function-enable operators run after the option operators, and their SQL is appended
            // after the option operators' SQL.
            foreach (AbstractFunctionEnableOperator o in Plugins.Of<AbstractFunctionEnableOperator>(t => Binds(t, accInfo.Name)))
            {
                o.Operate(accInfo, StatusOf(o.GetType(), accInfo, dataStatus));
                sqls.AddRange(o.OptionOperatorSqls);
            }
            DBSession session = DBSessionFactory.getDBSession();
            // Every statement shares one transaction, which is committed only after all of them
            // succeed.
            session.beginTransaction();
            try
            {
                // Null, empty and whitespace-only entries are skipped.
                foreach (string sql in sqls.Where(s => !string.IsNullOrWhiteSpace(s))) session.executeNonQuery(sql);
                session.commit();
            }
            finally
            {
                // close runs whether or not commit was reached.
                session.close();
            }
        }
    }
}
