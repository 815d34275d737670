/*
 * Implements the quotation voucher entity on the shared XT voucher base, supplying its detail
 * list, unit name and voucher type code "XT80". The create and update hooks fill data-source
 * defaults and check the header source voucher type before the base logic runs, while unaudit only
 * clears the execute state. AutoComplementProperty recomputes the header totals from the details,
 * including bid-winning totals that stay null when no line has a value. Copying builds a new
 * header with a fresh identity, the login date, the current marketing organ, the current maker and
 * a new voucher code, and clones each detail as new.
 */
using System;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Policy;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.SCM.Base;
using Ufida.T.SCM.BusinessApplication;
using Ufida.T.SCM.DTO;
using Ufida.T.XT.DTO;
using Ufida.T.EAP.Domains;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.XT.BE
{
    /// <summary>
	/// 报价单
	/// </summary>
	public class Quotation : AbsXTBEBase<QuotationDTO, QuotationDetailDTO>
    {
        #region 重写基类属性和方法

        /// <summary>
        /// 获取表体DTO
        /// 若没有表体子表，请重写该属性处理，返回null；
        /// 若有一个表体子表，请直接使用；
        /// 若有多个表体子表，请合并一个集合返回；
        /// </summary>
        public override System.Collections.Generic.IList<QuotationDetailDTO> Details
        {
            // Quotation has a single detail table, so its list is returned directly, as the base
            // expects.
            get { return this.DTO.QuotationDetails; }
        }

        /// <summary>
        /// 获取单据单位
        /// </summary>
        public override string UnitName
        {
            get { return "UnitByPurchase"; }
        }

        /// <summary>
        /// 单据类型编码
        /// </summary>
        public override string VoucherTypeCode
        {
            get { return "XT80"; }
        }

        /// <summary>
        /// 获取DTO
        /// </summary>
        /// <param name="args">参数</param>
        /// <returns>DTO</returns>
        public override QuotationDTO GetInstance(Object args)
        {
            // The base creates the DTO, and defaults are applied afterwards so every new instance
            // ends with ExecuteState cleared.
            DTO = base.GetInstance(args);
            OnSetDefaultValue();
            return DTO;
        }

        /// <summary>
        /// 创建时设置默认值之后进行的一些操作
        /// </summary>
        protected override void OnSetDefaultValue()
        {
            base.OnSetDefaultValue();
            // A newly created quotation starts with no execute state.
            DTO.ExecuteState = null;

        }

        /// <summary>
        /// 创建前
        /// </summary>
        protected override void OnCreating()
        {
            // Defaults are filled before the source check so the check sees complete data, and
            // both steps run before the base create logic.
            this.SetDataSourceDefaultValue();
            this.CheckHasSourceVoucherType();
            base.OnCreating();
        }

        /// <summary>
        /// 创建后
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
        }

        /// <summary>
        /// 更新前
        /// </summary>
        protected override void OnUpdating()
        {
            // Uses the same order as on create, so edits pass the same source voucher type check.
            this.SetDataSourceDefaultValue();
            this.CheckHasSourceVoucherType();
            base.OnUpdating();
        }

        /// <summary>
        /// 更新后
        /// </summary>
        protected override void OnUpdated()
        {
            base.OnUpdated();
        }

        /// <summary>
        /// 业务单据审核业务
        /// </summary>
        protected override void AuditSelfData()
        {
            base.AuditSelfData();
        }

        /// <summary>
        /// 业务单据反审核业务
        /// </summary>
        protected override void UnauditSelfData()
        {
            // Does not call the base; it only resets ExecuteState to null.
            DTO.SetFieldValue("ExecuteState", null);
        }

        /// <summary>
        /// 自动填充属性
        /// </summary>
        public override void AutoComplementProperty()
        {
            base.AutoComplementProperty();
            // Header amount totals are recalculated from the current details before the
            // bid-winning totals below.
            new SetHeadTotalAmoutProcessor(new Dictionary<string, object>() { { "dto", DTO }, { "detailDTOs", this.Details } }).Execute();
            List<QuotationDetailDTO> list = this.Details.ToList();
            // LINQ Sum over nullable values skips nulls and returns 0 when all are null, so the
            // Exists test keeps the total null in that case. For example, line amounts 10, null
            // and 5 give 15, while all-null lines give null instead of 0.
            this.DTO.BidWinningOrigTotalAmount = list.Exists(t => t.BidWinningOrigDiscountAmount != null) ? list.Sum(t => t.BidWinningOrigDiscountAmount) : null;
            // Applies the same null rule to the bid-winning tax total.
            this.DTO.BidWinningOrigTotalTaxAmount = list.Exists(t => t.BidWinningOrigTaxAmount != null) ? list.Sum(t => t.BidWinningOrigTaxAmount) : null;
        }

        /// <summary>
        /// 复制单据DTO
        /// </summary>
        /// <param name="dto">单据DTO</param>
        /// <returns>单据DTO</returns>
        public override QuotationDTO Copy(QuotationDTO dto)
        {
            return base.Copy(dto);
        }

        /// <summary>
        /// 复制单据表头DTO
        /// </summary>
        /// <param name="dto">单据DTO</param>
        /// <returns>单据表头DTO</returns>
        protected override QuotationDTO CopyHeadDTO(QuotationDTO dto)
        {
            QuotationDTO copyDto = dto.CloneHead() as QuotationDTO;
            // A zero ID and New status make the copy save as a new record instead of overwriting
            // the source.
            copyDto.ID = 0;
            copyDto.Status = DTOStatus.New;
            copyDto.Code = dto.Code;
            // The voucher date and the made date both use the login date, not the source dates.
            copyDto.VoucherDate = SCMDate.GetLoginDate();
            Ufida.T.AA.DTO.MarketingOrganDTO mktOrgan = SCMSystem.GetCurrentMarketingOrgan();
            // The marketing organ is replaced only when a current one exists; otherwise the fields
            // stay as CloneHead left them.
            if (mktOrgan != null)
            {
                copyDto.IdmarketingOrgan = mktOrgan.ID;
                copyDto.MarketingOrgan = mktOrgan;
            }
            copyDto.VoucherState = SCMEnum.GetEnumValue("VoucherState", "00");//单据状态为：制单
            Ufida.T.EAP.Domains.DTO maker = SCMSystem.GetDocumentMaker();//获取单据制单人
            copyDto.Maker = maker.Name;
            copyDto.MakerId = maker.ID;
            copyDto.MadeDate = SCMDate.GetLoginDate();//制单日期
            // Replaces the code taken from the source with one generated for this voucher type
            // from the copy's own data, so it must run after the other header fields are set.
            copyDto.Code = SCMVoucherCode.GetVoucherCodeByDTO(VoucherTypeCode, copyDto);
            return copyDto;
        }

        /// <summary>
        /// 复制单据子表DTO 
        /// </summary>
        /// <param name="dto">单据DTO</param>
        /// <param name="detailDTO">单据子表DTO</param>
        /// <returns>单据子表DTO</returns>
        protected override QuotationDetailDTO CopyDetailDTO(QuotationDTO dto, QuotationDetailDTO detailDTO)
        {
            QuotationDetailDTO copyDetailDTO = detailDTO.CloneSelf() as QuotationDetailDTO;
            // Each cloned line is marked New so it is inserted as a fresh row.
            copyDetailDTO.Status = DTOStatus.New;
            return copyDetailDTO;
        }

        /// <summary>
        /// 添加表体DTO
        /// </summary>
        /// <param name="dto">单据DTO</param>
        /// <param name="detailDTO">单据表体DTO</param>
        protected override void AddDetailDTO(QuotationDTO dto, QuotationDetailDTO detailDTO)
        {
            dto.QuotationDetails.Add(detailDTO);
        }

        #endregion

        #region 方法

        /// <summary>
        /// 检查来源单据，如果有上游单据进行提示，不允许修改来源单据类型
        /// </summary>
        private void CheckHasSourceVoucherType()
        {
            // The processor receives only the header DTO, under the key "dto", and runs on both
            // create and update.
            new CheckHeadSourceVoucherTypeFromDetailProcessor(new Dictionary<string, object>() { { "dto", DTO } }).Execute();
        }

        #endregion
    }
}
