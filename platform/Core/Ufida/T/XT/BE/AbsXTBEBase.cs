/*
 * Base for business entities of query-price, quotation and bid-winning vouchers built on
 * BusinessVoucherTemplate. Its overrides fill defaults for a new voucher and, on create, assign a
 * code then run AutoComplementProperty, which runs again on update. Audit stamps state, auditor
 * and date, while unaudit changes nothing by default. Copy builds a fresh head through the same
 * defaulting path and appends copied lines through AddDetailDTO, which each subclass supplies.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Domains;
using Ufida.T.SCM.Base;
using Ufida.T.SM.CommonInterface;
using Ufida.T.XT.DTO;

namespace Ufida.T.XT.BE
{
    /// <summary>
    /// 询价、报价、中标单据 BE 的基类（平台代码，最简形式）：新单默认值、编号、审核、复制与操作日志。
    /// </summary>
    public abstract class AbsXTBEBase<T, D> : BusinessVoucherTemplate<T> where T : XTDTO, new() where D : XTDetailDTO, new()
    {
        public abstract IList<D> Details { get; }

        public abstract string UnitName { get; }

        public override string Module { get { return "XT"; } }

        /// <summary>新单：单据日期、制单状态、制单人。</summary>
        protected override void OnSetDefaultValue()
        {
            DTO.VoucherDate = SCMDate.GetLoginDate();
            // Code "00" is the state given to a new voucher; auditing sets "01".
            DTO.VoucherState = SCMEnum.GetEnumValue("VoucherState", "00");
            Ufida.T.EAP.Domains.DTO maker = SCMSystem.GetDocumentMaker();
            DTO.Maker = maker.Name;
            DTO.MakerId = maker.ID;
            // Copied from VoucherDate, so both dates match on a new voucher.
            DTO.MadeDate = DTO.VoucherDate;
        }

        /// <summary>手工录入的单据没有来源：这里不改数据来源。</summary>
        protected void SetDataSourceDefaultValue() { }

        protected override void OnCreating()
        {
            // The code is set before AutoComplementProperty, so an override can read it.
            SCMVoucherCode.SetVoucherCodeForCreate(VoucherTypeCode, DTO);
            AutoComplementProperty();
        }

        protected override void OnUpdating() { AutoComplementProperty(); }

        /// <summary>
        /// Does nothing here; it runs on both create and update, so an override must suit both.
        /// </summary>
        public virtual void AutoComplementProperty() { }

        protected override void OnAuditting() { AuditSelfData(); }

        protected override void OnUnauditting() { UnauditSelfData(); }

        protected virtual void AuditSelfData()
        {
            DTO.VoucherState = SCMEnum.GetEnumValue("VoucherState", "01");
            // Takes its name from the same document-maker source used for Maker.
            DTO.Auditor = SCMSystem.GetDocumentMaker().Name;
            DTO.AuditedDate = SCMDate.GetLoginDate();
        }

        /// <summary>
        /// Leaves VoucherState at "01" unless an override resets it.
        /// </summary>
        protected virtual void UnauditSelfData() { }

        /// <summary>复制：表头与每一行明细另建为新单。</summary>
        public virtual T Copy(T dto)
        {
            // CopyHeadDTO also makes the copy this entity's DTO, so after Copy the entity works on
            // the copy.
            T copy = CopyHeadDTO(dto);
            foreach (D detail in dto.GetDetails())
                AddDetailDTO(copy, CopyDetailDTO(dto, detail));
            return copy;
        }

        protected virtual T CopyHeadDTO(T dto)
        {
            T copy = new T { DTOStatus = DTOStatus.New };
            // DTO must point at the copy before OnSetDefaultValue, which writes its defaults into
            // DTO.
            DTO = copy;
            OnSetDefaultValue();
            // Only the marketing organ and the source voucher type come from the original; the
            // voucher code and other head fields keep defaults or stay unset.
            copy.MarketingOrgan = dto.MarketingOrgan;
            copy.IdmarketingOrgan = dto.IdmarketingOrgan;
            copy.SourceVoucherType = dto.SourceVoucherType;
            return copy;
        }

        protected virtual D CopyDetailDTO(T dto, D detailDTO)
        {
            // Only inventory, quantity, discount and tax amounts are copied, and Inventory is the
            // same object as on the source line.
            return new D { DTOStatus = DTOStatus.New, Inventory = detailDTO.Inventory, Quantity = detailDTO.Quantity, OrigDiscountAmount = detailDTO.OrigDiscountAmount, OrigTaxAmount = detailDTO.OrigTaxAmount };
        }

        protected abstract void AddDetailDTO(T dto, D detailDTO);

        protected void AddLog(T dto, string module, string voucherTypeCode, string operation, string description)
        {
            // Always logs as a success; dto supplies only its Code.
            ServiceFactory.getService<IOperationLogService>().AddLog(BringType.Normal, module, voucherTypeCode, operation, Status.Success, dto.Code, description);
        }
    }
}
