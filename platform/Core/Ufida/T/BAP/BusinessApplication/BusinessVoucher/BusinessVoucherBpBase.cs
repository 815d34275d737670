using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.TerminalProcess;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.BusinessVoucher
{
    /// <summary>What a service asks of a voucher's BP.</summary>
    public interface IBusinessVoucherBp<T> : IBusinessEntityBp<T> where T : DTO
    {
        void Audit(T dto);
        void Unaudit(T dto);
        T FindLast(out int totalCount, T dto, string whereOql, int standandLevel);
    }

    /// <summary>The base of a voucher's business process: an entity's, with audit and copy.</summary>
    public class BusinessVoucherBpBase<BE, T> : BusinessEntityBpBase<BE, T>, IBusinessVoucherBp<T> where BE : BusinessVoucherTemplate<T>, new() where T : DTO, new()
    {
        /// <summary>Whether the voucher's type needs approval (its BE's).</summary>
        protected bool HasAuditProcess { get { return Be.HasAuditProcess; } }

        public virtual void CheckBeforeAudit(T dto) { }

        public virtual void Audit(T dto)
        {
            CheckBeforeAudit(dto);
            Be.Audit(dto);
        }

        public virtual void Unaudit(T dto) { Be.Unaudit(dto); }

        public virtual T FindLast(out int totalCount, T dto, string whereOql, int standandLevel) { return Be.FindLast(out totalCount, dto, whereOql, standandLevel); }
        /// <summary>Checks before a save; a voucher's BP adds its own.</summary>
        public virtual void ValidateUpdate(T dto) { }

        /// <summary>Close / reopen: the caller has set the voucher's state; it is saved, then the terminal (un)processors of the voucher's name run.</summary>
        public virtual void Close(T dto)
        {
            Be.Update(dto);
            TerminalProcessDispatcher.Process(VoucherName, dto.ID, true);
        }

        public virtual void Open(T dto)
        {
            Be.Update(dto);
            TerminalProcessDispatcher.Process(VoucherName, dto.ID, false);
        }

        /// <summary>The voucher's name: its voucher type's (SM_VoucherType.VoucherName of the BE's voucher type code).</summary>
        private string VoucherName
        {
            get
            {
                string code = Be.VoucherTypeCode;
                Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO type = string.IsNullOrEmpty(code) ? null : ServiceFactory.getService<Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService>().FindByCode(code);
                return type == null ? null : System.Convert.ToString(type.VoucherName);
            }
        }

        /// <summary>A copy of the voucher as a new one (no ID, no ts).</summary>
        public virtual T Copy(T dto)
        {
            T copy = (T)dto.Clone();
            copy.ID = null;
            copy.Ts = null;
            copy.DTOStatus = DTOStatus.New;
            return copy;
        }

        public virtual UFTable FindDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectedFields, string aggregateFields)
        {
            return FindPage(out totalCount, out totalPage, whereOql, currentPage, pageSize, selectedFields, aggregateFields);
        }
    }

    /// <summary>The base of a voucher's service: an entity's, with audit.</summary>
    public class BusinessVoucherServiceBase<BP, T> : BusinessEntityServiceBase<BP, T> where BP : IBusinessVoucherBp<T>, new() where T : DTO
    {
        public virtual void Audit(T dto) { Bp.Audit(dto); }

        public virtual void Unaudit(T dto) { Bp.Unaudit(dto); }

        public virtual T FindLast(out int totalCount, T dto, string whereOql, int standandLevel) { return Bp.FindLast(out totalCount, dto, whereOql, standandLevel); }
    }

    /// <summary>The calls of a voucher's service interface.</summary>
    public interface IBusinessVoucherService<T> : IBusinessEntityService<T> where T : DTO
    {
        void Audit(T dto);
        void Unaudit(T dto);
    }
}
