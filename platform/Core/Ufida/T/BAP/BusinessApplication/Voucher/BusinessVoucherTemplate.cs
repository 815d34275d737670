/*
 * Gives a voucher entity an audit step and first, last, next and previous navigation over the
 * vouchers in code order. Audit and Unaudit set the entity's DTO, run an overridable hook, write
 * the state, auditor and audit date, and persist the voucher. Each navigation call queries the
 * filtered list again through Ordered. At then picks a zero-based position from that list, and
 * IndexOf finds the voucher by comparing IDs as strings. FindNext and FindPrevious therefore query
 * the list twice.
 */
using System.Collections;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Voucher
{
    /// <summary>
    /// The base of a voucher's BE over its DTO: an entity with a voucher type, audit and the
    /// first/last/next/previous navigation over the vouchers in code order.
    /// </summary>
    public class BusinessVoucherTemplate<T> : BusinessEntityTemplate<T> where T : DTO, new()
    {
        /// <summary>
        /// This returns null by default, so HasAuditProcess is false unless a subclass overrides
        /// it.
        /// </summary>
        public virtual string VoucherTypeCode { get { return null; } set { } }

        /// <summary>Whether the voucher's type needs approval (IVoucherTypeService.IsNeedAudit of its voucher type code).</summary>
        public bool HasAuditProcess { get { return !string.IsNullOrEmpty(VoucherTypeCode) && Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService>().IsNeedAudit(VoucherTypeCode); } }

        public virtual string Module { get { return null; } }

        /// <summary>A new voucher without a state is 181 (未审核), as Unaudit writes it.</summary>
        public override T Create(T dto)
        {
            // The state is filled only when the DTO type has a VoucherState property of type
            // EnumItem and its value is null; a state already set is kept.
            System.Reflection.PropertyInfo state = dto.GetType().GetProperty("VoucherState");
            if (state != null && state.PropertyType == typeof(EnumItem) && state.GetValue(dto, null) == null) state.SetValue(dto, new EnumItem { Id = "181", Code = "00" }, null);
            return base.Create(dto);
        }

        public virtual void Audit(T dto)
        {
            DTO = dto;
            // The hook runs before any field changes, so an exception thrown here stops the audit
            // with nothing written.
            OnAuditting();
            // 审核：状态 189（已审核），记审核人与审核日期；弃审回到 181（未审核）
            dto.SetFieldValue("VoucherState", new EnumItem { Id = "189", Code = "01" });
            // With no current user, the auditor is written as null.
            dto.SetFieldValue("Auditor", Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserName);
            dto.SetFieldValue("AuditedDate", System.DateTime.Now);
            // The current state is not checked, so auditing a voucher that is already audited
            // writes the auditor and date again.
            Persister.Update(dto);
        }

        public virtual void Unaudit(T dto)
        {
            DTO = dto;
            OnUnauditting();
            dto.SetFieldValue("VoucherState", new EnumItem { Id = "181", Code = "00" });
            dto.SetFieldValue("Auditor", null);
            dto.SetFieldValue("AuditedDate", null);
            Persister.Update(dto);
        }

        protected virtual void OnAuditting() { }

        protected virtual void OnUnauditting() { }

        /// <summary>Adds one to the voucher's print count (no count is kept here).</summary>
        public virtual void AddPrintCount(T dto) { }

        /// <summary>
        /// The dto is not used here; every voucher matching whereOql is counted.
        /// </summary>
        public virtual int FindTotalCount(T dto, string whereOql) { return Ordered(whereOql, 0).Count; }

        /// <summary>The voucher's index among the vouchers in code order.</summary>
        public virtual int FindCurrentIndex(T dto, string whereOql, out int totalCount)
        {
            totalCount = Ordered(whereOql, 0).Count;
            // This is -1 when the voucher is not in the filtered list.
            return IndexOf(dto, whereOql);
        }

        public virtual T FindFirst(out int totalCount, T dto, string whereOql, int standandLevel)
        {
            // An empty list gives a count of 0, an index of 0 that is out of range, and so null.
            return At(out totalCount, whereOql, standandLevel, c => 0);
        }

        public virtual T FindLast(out int totalCount, T dto, string whereOql, int standandLevel)
        {
            // An empty list gives index -1 and so null.
            return At(out totalCount, whereOql, standandLevel, c => c - 1);
        }

        public virtual T FindNext(out int totalCount, T dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // If the voucher is not found, i is 0, which gives the first voucher. With 5 vouchers
            // and dto at index 4, i is 5, so the result is null and currentIndex is -1.
            int i = IndexOf(dto, whereOql) + 1;
            T next = At(out totalCount, whereOql, standandLevel, c => i);
            currentIndex = next == null ? -1 : i;
            return next;
        }

        public virtual T FindPrevious(out int totalCount, T dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // A voucher at index 0 gives -1, and one not found gives -2; both return null with
            // currentIndex -1.
            int i = IndexOf(dto, whereOql) - 1;
            T previous = At(out totalCount, whereOql, standandLevel, c => i);
            currentIndex = previous == null ? -1 : i;
            return previous;
        }

        private IList Ordered(string whereOql, int level)
        {
            string name = typeof(T).Name;
            // whereOql is placed unchanged in front of "order by <type name>.code", so it must be
            // text that can come before that clause. A blank whereOql leaves only the ordering.
            return Persister.Search(new T(), new OqlCommand(null, (string.IsNullOrWhiteSpace(whereOql) ? "" : whereOql + " ") + "order by " + name + ".code") { StandardLevel = level });
        }

        private T At(out int totalCount, string whereOql, int level, System.Func<int, int> index)
        {
            IList list = Ordered(whereOql, level);
            totalCount = list.Count;
            int i = index(totalCount);
            // The index function is given the count and returns a position; anything outside 0 to
            // count-1 gives null.
            return i >= 0 && i < totalCount ? (T)list[i] : null;
        }

        private int IndexOf(T dto, string whereOql)
        {
            IList list = Ordered(whereOql, 0);
            for (int i = 0; i < list.Count; i++)
                if (Equals(((DTO)list[i]).ID?.ToString(), dto?.ID?.ToString())) return i;
            return -1;
        }
    }
}
