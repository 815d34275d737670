/*
 * Holds the logic for score-matching rule settings: subclasses supply the module, template, table,
 * DTO name and value field through abstract members, and may hook checks and preparation through
 * the empty virtual members. Save and BatchInsert call PrepareDto before their checks and write
 * rules through Create or Update, except that BatchInsert inserts rows straight into
 * GetTableName() when a subclass returns a bulk table. BatchInsert expands comma-separated
 * dimension values into every combination of rules, and BatchUpdate recomputes the value field
 * from a formula. PriceSettingBP adds an inventory check for price settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.DTO;

namespace Ufida.T.PBC.BP
{
    /// <summary>
    /// 计分匹配规则设置BP基类：子类给出模块、模版、表、DTO、功能编码与取值字段；保存、启停、分页、批量新增与批量修改在此。
    /// 没有为用户设行权限（GetRowAuth："1=1"）。
    /// </summary>
    public abstract class ScoreMatchingRuleSettingBP<BE, Dto, WeiDuList> : BusinessVoucherBpBase<BE, Dto>
        where BE : ScoreMatchingRuleSetting<Dto>, new()
        where Dto : Ufida.T.EAP.Domains.DTO, new()
        where WeiDuList : ScoreMatchingRuleSettingWeiDuList
    {
        public abstract string GetModleCode();
        public abstract string GetTemplateName();
        public abstract string GetDtoName();
        public abstract string GetTableName();
        public abstract string GetBizCode();
        public abstract string GetDefaultSelectSql();
        public abstract string GetValueFieldName();
        /// <summary>
        /// Integer and decimal digit counts are returned as strings; BatchUpdate parses
        /// GetPrecision with int.Parse to round the new value, so an override must return digits.
        /// </summary>
        public virtual string GetIntegeration() { return "9"; }
        public virtual string GetPrecision() { return "2"; }

        protected virtual void GetScenarioParm(ref string subSystem, ref string module, ref string scenario) { }

        /// <summary>本模块的错误编码（默认不变）</summary>
        protected virtual string TransferErrCode(string errCode) { return errCode; }

        public virtual void CheckData(Dto dto) { }

        public virtual void BatchCheckData(WeiDuList weiDuList) { }

        public virtual void PrepareDto(Dto dto) { }

        public virtual bool CheckInsertForBatchInsert(Dto dto) { return true; }

        public virtual void CheckBatchUpdateValue(decimal? result) { }

        /// <summary>批量新增用的表（null：逐条新增）</summary>
        public virtual DataTable GetBulkTable() { return null; }

        public virtual void SetDataTableValue(out int MaxIdentifyCode, IList<Dto> dtoList, DataTable sqlBulkTable) { MaxIdentifyCode = 0; }

        /// <summary>
        /// The result is a SQL condition, and the default matches every row.
        /// </summary>
        public virtual string GetRowAuth() { return "1=1"; }

        /// <summary>按 ID 顺序的第 beginIndex..endIndex 条（从 0 起），totalCount 为全部条数</summary>
        public virtual IList<Dto> GetPagingData(string Action, int beginIndex, int endIndex, out int totalCount)
        {
            // Loads all rules ordered by the id of the table aliased by the DTO type name, then
            // pages in memory.
            List<Dto> all = Be.Find("order by " + typeof(Dto).Name + ".id").Cast<Dto>().ToList();
            totalCount = all.Count;
            // Both bounds are inclusive: beginIndex 10 and endIndex 19 skip 10 rows and take 10.
            return all.Skip(beginIndex).Take(endIndex - beginIndex + 1).ToList();
        }

        /// <summary>检查后新增或修改，交回 ID</summary>
        public virtual Dictionary<string, string> Save(Dto dto)
        {
            // PrepareDto runs before CheckData so the checks see the prepared values.
            PrepareDto(dto);
            CheckData(dto);
            // A null ID or New status creates; anything else updates, so a DTO with an ID but New
            // status is still created.
            if (dto.ID == null || dto.DTOStatus == DTOStatus.New) Create(dto);
            else Update(dto);
            return new Dictionary<string, string> { { "ID", Convert.ToString(dto.ID) } };
        }

        public virtual void Disable(Dto dto) { SetDisabled(dto, true); }

        public virtual void Enable(Dto dto) { SetDisabled(dto, false); }

        /// <summary>
        /// Sets the Disabled field and saves through Update without running CheckData.
        /// </summary>
        private void SetDisabled(Dto dto, bool disabled)
        {
            dto.SetFieldValue("Disabled", disabled);
            Update(dto);
        }

        /// <summary>维度（逗号分隔的 id）各取一值组合成规则逐条新增；outInfo 为批量新增日志</summary>
        public virtual bool BatchInsert(WeiDuList weiDuList, out IList<string> outInfo)
        {
            BatchCheckData(weiDuList);
            // The log is built from the dimension list as given, before expansion.
            outInfo = weiDuList.MakeBatchInsertLogStringList();
            // Expansion starts from one empty DTO, so with no usable fields a single blank rule
            // results.
            List<Dto> dtos = new List<Dto> { new Dto() };
            // Only public instance fields declared on the concrete list type take part; each is
            // matched by name to a DTO property, and null, empty or unmatched fields are skipped.
            foreach (FieldInfo f in weiDuList.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                PropertyInfo p = typeof(Dto).GetProperty(f.Name);
                object value = f.GetValue(weiDuList);
                if (p == null || value == null || "".Equals(value)) continue;
                if (!(value is string))
                {
                    // Non-string values are not split: they are converted to the property type, or
                    // to its underlying type for a nullable, and set on every DTO so far.
                    dtos.ForEach(d => p.SetValue(d, Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null));
                    continue;
                }
                // A string is split on commas and each current DTO is cloned once per id, so
                // counts multiply: two inventories and three processes give six DTOs.
                dtos = dtos.SelectMany(d => ((string)value).Split(',').Select(id =>
                {
                    Dto c = (Dto)d.Clone();
                    // An EnumItem property gets a new EnumItem with that Id; other properties get
                    // the id string itself.
                    p.SetValue(c, p.PropertyType == typeof(EnumItem) ? new EnumItem { Id = id } : id, null);
                    return c;
                })).ToList();
            }
            // After preparation, DTOs that the check rejects are dropped with no log entry.
            dtos = dtos.Where(d => { PrepareDto(d); return CheckInsertForBatchInsert(d); }).ToList();
            DataTable bulk = GetBulkTable();
            if (bulk == null)
            {
                // Without a bulk table, each DTO is marked New and created one by one.
                dtos.ForEach(d => { d.DTOStatus = DTOStatus.New; Create(d); });
                return true;
            }
            int max;
            // The subclass fills the table from the DTOs and reports the largest IdentifyCode.
            SetDataTableValue(out max, dtos, bulk);
            Ufida.T.EAP.Dal.DBSession db = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // Each row gets one parameterised insert, with column names taken from the table's
            // columns.
            foreach (DataRow row in bulk.Rows)
                db.executeNonQuery("insert into " + GetTableName() + " (" + string.Join(",", bulk.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + ") values ("
                    + string.Join(",", bulk.Columns.Cast<DataColumn>().Select(c => "@" + c.ColumnName)) + ")",
                    bulk.Columns.Cast<DataColumn>().Select(c => new System.Data.SqlClient.SqlParameter("@" + c.ColumnName, row[c])).ToArray());
            // Stores that maximum in PBC_SerialNumber for this table so later codes continue after
            // it.
            db.executeNonQuery("update PBC_SerialNumber set Number=@n where TableName=@t and ColumnName='IdentifyCode'", new System.Data.SqlClient.SqlParameter("@n", max), new System.Data.SqlClient.SqlParameter("@t", GetTableName()));
            return true;
        }

        /// <summary>按公式（取值字段名代表原值，如 "LabourPrice*1.1"）重算取值字段；isUpdateAllData 时改全部规则</summary>
        public virtual void BatchUpdate(IList<Dto> dtoLst, bool isUpdateAllData, string formula)
        {
            // With isUpdateAllData, dtoLst is not read and Be.Find("") supplies the rules.
            IEnumerable list = isUpdateAllData ? Be.Find("") : dtoLst;
            foreach (Dto dto in list)
            {
                // A null value counts as 0.
                object old = dto.GetFieldValue(GetValueFieldName()) ?? 0m;
                // Every occurrence of the value field name is replaced by the old value in
                // invariant culture and the text is evaluated by DataTable.Compute:
                // LabourPrice*1.1 with an old value of 10 gives 11.
                decimal? result = Convert.ToDecimal(new DataTable().Compute(formula.Replace(GetValueFieldName(), Convert.ToString(old, System.Globalization.CultureInfo.InvariantCulture)), ""));
                CheckBatchUpdateValue(result);
                // Math.Round rounds to even at the midpoint, so 10.125 at precision 2 becomes
                // 10.12.
                dto.SetFieldValue(GetValueFieldName(), Math.Round(result.Value, int.Parse(GetPrecision())));
                Update(dto);
            }
        }

        /// <summary>null 取 defaultValue</summary>
        protected object GetValueToDBValue(object value, object defaultValue)
        {
            return value ?? defaultValue;
        }
    }

    /// <summary>工价设置BP基类：计分匹配规则设置之上另查存货与存货分类。</summary>
    public abstract class PriceSettingBP<BE, Dto, WeiDuList> : ScoreMatchingRuleSettingBP<BE, Dto, WeiDuList>
        where BE : PriceSetting<Dto>, new()
        where Dto : PriceSettingDTO, new()
        where WeiDuList : PriceSettingWeiDuList
    {
        /// <summary>存货与存货分类不能同时为空</summary>
        protected bool CheckInvAndClass(object idInventory, object idInventoryClass)
        {
            // True when at least one of the two is set.
            return idInventory != null || idInventoryClass != null;
        }
    }
}
