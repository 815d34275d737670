/*
 * Fills a target voucher from a source voucher by the rules of a translation process, looked up by
 * its code. Rules run in one pass. Rules whose Source is root come first, and each adds a new line
 * to a target collection, so later rules with a Target such as Details.Quantity find lines to
 * write to. Values come from GetPath for plain field rules or from Evaluate for expressions.
 * SetPath spreads each value over every line of a collection on its path and skips null values.
 * Last, the type code of the target voucher from SM_VoucherType is passed to SCMVoucherCode.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.FI;
using Ufida.T.SCM.Base;
using Lanmeria.TP.EAP.Translate.Interface;

namespace Lanmeria.TP.EAP.Translate
{
    /// <summary>
    /// 单据转换（最简形式）：按转换方案（EAP_TranslateProcess 的编码）的规则（EAP_TranslateRule）把来源单据转到新的目标单据上。
    /// 来自来源根（Source 为 root）的集合规则先给目标集合添一行；字段规则把来源的字段（Source 的路径）写到目标的字段（Target 的路径，
    /// “集合.字段”写到集合的每一行）；公式规则写公式的值：src.路径、bd.GetCurrencyByCode(编码)、bd.GetExchangeRate(币种编码, 日期)、
    /// dt.NowTime()、"文本"。值为空的规则不改目标。目标单据没有编码时，取其单据类型（SM_VoucherType.VoucherName 为目标单据）的新编号。
    /// </summary>
    public class DataTranslateEngine : IDataTranslateEngine
    {
        public void TranslateVoucher(string translateCode, Ufida.T.EAP.Domains.DTO fromDTO, Ufida.T.EAP.Domains.DTO toDTO)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Only the first row found for the code is used. No row stops the translation before
            // the target is touched.
            DataTable process = db.findDataTable("select id, TargetVoucher from EAP_TranslateProcess where Code=@code", new SqlParameter("@code", translateCode));
            if (process.Rows.Count == 0)
            {
                throw new Exception("单据转换方案不存在：" + translateCode);
            }
            // Root rules sort ahead of all others, then by id, so every collection line exists
            // before any field rule spreads values over it.
            DataTable rules = db.findDataTable("select Source, Target, TranslateRuleType, Expression from EAP_TranslateRule where IdprocessInfo=@id order by case when Source='root' then 0 else 1 end, id",
                new SqlParameter("@id", process.Rows[0]["id"]));
            foreach (DataRow rule in rules.Rows)
            {
                string source = Convert.ToString(rule["Source"]), target = Convert.ToString(rule["Target"]);
                if (source == "root")
                {
                    AddItem(toDTO, target);
                }
                else if (Convert.ToInt32(rule["TranslateRuleType"]) == (int)Lanmeria.TP.EAP.Translate.DTO.TranslateRuleType.Field && string.IsNullOrEmpty(Convert.ToString(rule["Expression"])))
                {
                    // Only a Field rule with an empty Expression copies a path. A Field rule with
                    // an Expression falls through to Evaluate like a formula.
                    SetPath(toDTO, target, GetPath(fromDTO, source));
                }
                else
                {
                    // An empty expression evaluates to null, which SetPath ignores, so such a rule
                    // leaves the target unchanged.
                    SetPath(toDTO, target, Evaluate(Convert.ToString(rule["Expression"]).Trim(), fromDTO));
                }
            }
            object voucherTypeCode = db.findValue("select code from SM_VoucherType where VoucherName=@name", new SqlParameter("@name", process.Rows[0]["TargetVoucher"]));
            // When no voucher type matches the target voucher name, the voucher code step is
            // skipped.
            if (voucherTypeCode != null && voucherTypeCode != DBNull.Value)
            {
                SCMVoucherCode.SetVoucherCodeForCreate(voucherTypeCode.ToString(), toDTO);
            }
        }

        /// <summary>A new line of the target's collection (one for the source voucher).</summary>
        private static void AddItem(Ufida.T.EAP.Domains.DTO toDTO, string collection)
        {
            // The case-insensitive lookup lets Target differ in case from the property. The
            // element type is the first generic argument of the property type, so the property
            // must be declared as a generic collection.
            PropertyInfo p = toDTO.GetType().GetProperty(collection, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            IList items = (IList)p.GetValue(toDTO, null);
            if (items == null)
            {
                // A null collection is replaced by a new List of that element type and stored back
                // before the line is added.
                items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(p.PropertyType.GetGenericArguments()[0]));
                p.SetValue(toDTO, items, null);
            }
            Ufida.T.EAP.Domains.DTO item = (Ufida.T.EAP.Domains.DTO)Activator.CreateInstance(p.PropertyType.GetGenericArguments()[0]);
            item.DTOStatus = DTOStatus.New;
            items.Add(item);
        }

        /// <summary>
        /// Walks the dotted path one field at a time. Once a step yields something that is not a
        /// DTO, such as null, a collection or a plain value, every later step gives null. For
        /// Member.Person.Name the value is the source's Member, then its Person, then that Person's
        /// Name.
        /// </summary>
        private static object GetPath(Ufida.T.EAP.Domains.DTO dto, string path)
        {
            object value = dto;
            foreach (string name in path.Split('.'))
            {
                value = value is Ufida.T.EAP.Domains.DTO ? ((Ufida.T.EAP.Domains.DTO)value).GetFieldValue(name) : null;
            }
            return value;
        }

        /// <summary>Sets the value at the path; a collection on the way sets it on each of its lines, a reference also sets its ID property.</summary>
        private static void SetPath(object target, string path, object value)
        {
            // A null value, or a null object reached along the path, ends the call without change.
            if (value == null || target == null) return;
            if (target is IList)
            {
                // Each line of a collection gets the rest of the path. For Target Details.Price,
                // GetFieldValue yields the Details list and each of its lines receives Price.
                foreach (object item in (IList)target) SetPath(item, path, value);
                return;
            }
            Ufida.T.EAP.Domains.DTO dto = (Ufida.T.EAP.Domains.DTO)target;
            int dot = path.IndexOf('.');
            if (dot > 0)
            {
                SetPath(dto.GetFieldValue(path.Substring(0, dot)), path.Substring(dot + 1), value);
                return;
            }
            PropertyInfo p = dto.GetType().GetProperty(path, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            Type type = p == null ? null : Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            // Values bound for a value-type property are converted to that type, with Nullable
            // unwrapped: a decimal 2m set on an int? property becomes 2. Strings and DTOs pass
            // unchanged, and a property that is not found gets the value as is.
            if (type != null && type.IsValueType && value is IConvertible && value.GetType() != type) value = Convert.ChangeType(value, type);
            dto.SetFieldValue(path, value);
            // Assigning a DTO also fills its id property when one exists. Path Department on a
            // PersonDTO also sets Iddepartment, matched case-insensitively, to the department's
            // ID.
            if (value is Ufida.T.EAP.Domains.DTO && dto.GetType().GetProperty("Id" + path, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
            {
                dto.SetFieldValue("Id" + path, ((Ufida.T.EAP.Domains.DTO)value).ID);
            }
        }

        /// <summary>
        /// Group 1 is bd or dt and group 2 the function name. Group 3 is everything between the
        /// first opening and the last closing parenthesis, so nested calls stay in one argument
        /// string.
        /// </summary>
        private static readonly Regex Call = new Regex(@"^(bd|dt)\.(\w+)\((.*)\)$");

        /// <summary>
        /// Checks run in order. Empty gives null, a src. prefix reads a source path, and quoted
        /// text longer than one character gives the text without quotes. After that comes a bd or
        /// dt call. Anything else is switched on as a whole, so dt.NowTime without parentheses also
        /// matches, and other forms throw NotSupportedException.
        /// </summary>
        private static object Evaluate(string expression, Ufida.T.EAP.Domains.DTO fromDTO)
        {
            if (expression.Length == 0) return null;
            if (expression.StartsWith("src.")) return GetPath(fromDTO, expression.Substring(4));
            if (expression.Length > 1 && expression.StartsWith("\"") && expression.EndsWith("\"")) return expression.Substring(1, expression.Length - 2);
            Match call = Call.Match(expression);
            string[] args = call.Success ? Arguments(call.Groups[3].Value) : new string[0];
            switch (call.Success ? call.Groups[1].Value + "." + call.Groups[2].Value : expression)
            {
                case "dt.NowTime":
                    return DateTime.Now;
                case "bd.GetCurrencyByCode":
                    // The argument is itself evaluated, so it may be a src path, a quoted code or
                    // another call.
                    return Currency(Evaluate(args[0], fromDTO));
                case "bd.GetExchangeRate":
                    CurrencyDTO currency = Currency(Evaluate(args[0], fromDTO));
                    if (currency == null) return null;
                    // A native currency gives 1 without a lookup. Otherwise the rate is fetched by
                    // the currency's ID and the second argument, converted to a date.
                    return currency.IsNative ? 1m : FIUtils.GetExchangeRateByIdAndDate(currency.ID, Convert.ToDateTime(Evaluate(args[1], fromDTO)));
                default:
                    throw new NotSupportedException("单据转换公式不支持：" + expression);
            }
        }

        private static CurrencyDTO Currency(object code)
        {
            // A null code gives null, so the exchange-rate case returns null too.
            return code == null ? null : (CurrencyDTO)new NewDTOPersister().SearchByCode(new CurrencyDTO(), code.ToString());
        }

        /// <summary>The arguments of a call, split at the commas outside parentheses and quotes.</summary>
        private static string[] Arguments(string text)
        {
            // Scans once, toggling a quote flag on each double quote and counting parenthesis
            // depth outside quotes. Only commas at depth 0 outside quotes split. For "a,b",
            // bd.GetCurrencyByCode(src.X) the result is the quoted text with its quotes kept, then
            // the call, each trimmed. Empty text yields one empty argument.
            System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    args.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            args.Add(text.Substring(start).Trim());
            return args.ToArray();
        }
    }
}
