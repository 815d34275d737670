/*
 * Keeps the business rules of the query price voucher, including its extra list of vendor rows. On
 * create and update it settles the data source and source voucher type. It then resets the quote
 * flags on new vendor rows and recomputes the ceiling amount, which can reject the save. On create
 * only, it may set the execute state straight away when the voucher type needs no audit. Copying
 * clones the header, the detail rows and, for most query styles, the vendor rows, renumbering the
 * vendor codes. The publish, withdraw and stop actions update ExecuteState, save and log in the
 * same order as the bid winning order.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.ApplicationService.Deploy;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Entity.Layer;
using Ufida.T.BAP.BusinessApplication.Entity.Ref;
using Ufida.T.BAP.BusinessApplication.Entity.Security;
using Ufida.T.CodingRules.BaseService;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MDD.Common.Aop.ServiceAop.ServiceError;
using Ufida.T.EAP.MDD.Common.Procedure;
using Ufida.T.EAP.MDD.Common.Procedure.Step;
using Ufida.T.PU.DTO.BD;
using Ufida.T.SCM.BusinessApplication.Processor;
using Ufida.T.SCM.DTO;
using Ufida.T.SCM.DTO.SC;
using Ufida.T.SCM.DTO.SC.Flow;
using Ufida.T.SM.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.XT.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SCM.Base;
using System;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Utilities;
using Ufida.T.DM.ErrorInfo;
using Ufida.T.BAP.BusinessDataManagement.CodingRules;
namespace Ufida.T.XT.BE
{
	public class QueryPrice : AbsXTBEBase<Ufida.T.XT.DTO.QueryPriceDTO, Ufida.T.XT.DTO.QueryPriceDetailDTO>
	{
		public override IList<Ufida.T.XT.DTO.QueryPriceDetailDTO> Details
		{
			get{return DTO.QueryPriceDetails;}
		}
		/// <summary>
		/// This second list, next to Details, holds one row per vendor. The quote and winning flags
		/// live on these rows.
		/// </summary>
		public IList<Ufida.T.XT.DTO.QueryPriceVendorDetailDTO> VendorDetails
		{
			get{return DTO.VendorDetails;}
		}

		public override string UnitName
		{
			get{return "UnitByPurchase";}
		}
		public override String VoucherTypeCode
		{
			get{return "XT70";}
		}

		protected override void Create()
		{
			new NewDTOPersister().SaveMultilayer(DTO);
		}
		 
		/// <summary>
		/// Runs OnSetDefaultValue on the base instance, so a new query price starts with partial
		/// quoting allowed and ExecuteState null.
		/// </summary>
		public override Ufida.T.XT.DTO.QueryPriceDTO GetInstance(Object args)
		{	
			this.DTO = base.GetInstance(args);
			this.OnSetDefaultValue();
			return DTO;
		}
		protected override void OnSetDefaultValue()
		{
			base.OnSetDefaultValue();
			this.DTO.CanPartQuotePrice = true;
			DTO.ExecuteState =null;
		}

		protected override void OnCreating()
		{

			// The order matters: the source type is cleaned before the vendor defaults, and the
			// ceiling amount is checked before SetExecuteState. A voucher that is too large is
			// therefore rejected before any state is written.
			this.SetDataSourceDefaultValue();
			this.CheckHasSourceVoucherType();
			SetQuotePriceStateDefaultValue();
			CalHeadFields();
			SetExecuteState();
			base.OnCreating();
		}
		/// <summary>
		/// Only vendor rows with Status New are reset, so rows that already exist keep their quote
		/// and winning flags when the voucher is updated.
		/// </summary>
		private void SetQuotePriceStateDefaultValue()
		{
			foreach(var item in this.DTO.VendorDetails)
			{
				if(item.Status==DTOStatus.New)
				{
					//默认未报价
					item.HasQuotation =false;

					item.HasBidWinningOrder = false;
					item.BidWinningOrderVoucherCode=null;
					item.BidWinningOrderVoucherID=null;
					item.HasBidWinningResult =false;
					//默认未中标
					item.IsWinBid = false;
				}
			}
		}
		
		/// <summary>
		/// 计算表头物料总金额
		/// </summary>
		private void CalHeadFields()
		{
			// The ceiling amount sums OrigCeilingPrice times Quantity over rows that are not
			// deleted, counting a null price as 0. Example: rows priced 10 × 3 and null × 5 give
			// 30.
			long MaxValue = 99999999999999;
			this.DTO.OrigCeilingAmount
				= this.DTO.QueryPriceDetails
					.Where(item => item.Status != DTOStatus.Delete)
					.Sum(item => item.OrigCeilingPrice.GetValueOrDefault() * item.Quantity);
			// A total above 99999999999999 throws BusinessException "XT_XT70_Error_02" with the
			// amount, which stops the create or update.
			if(this.DTO.OrigCeilingAmount > MaxValue)
			{
				throw new BusinessException
				("XT_XT70_Error_02", this.DTO.OrigCeilingAmount.ToString());
			}
		}

		/// <summary>
		/// When the voucher type service reports that "XT70" needs no audit, ExecuteState gets the
		/// same code "01" that audit would set. Otherwise it stays as it was until audit.
		/// </summary>
		private void SetExecuteState()
		{
			var svc = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherTypeService>();
			if(!svc.IsNeedAudit(this.VoucherTypeCode))
			{
				this.DTO.SetFieldValue("ExecuteState",SCMEnum.GetEnumValue("QPExeState", "01"));
			}
		}

		protected override void OnCreated()
		{
			base.OnCreated(); 
		}

		protected override void OnUpdating()
		{
			// Update follows the create sequence but leaves out SetExecuteState, so editing never
			// changes ExecuteState.
			SetDataSourceDefaultValue();
			CheckHasSourceVoucherType();
			SetQuotePriceStateDefaultValue();
			CalHeadFields();
			base.OnUpdating();
		}

		protected override void OnUpdated()
		{

			base.OnUpdated();
		}



		protected override void AuditSelfData()
		{
			base.AuditSelfData();
			// Audit sets ExecuteState to code "01". UnauditSelfData sets it back to null.
			DTO.SetFieldValue("ExecuteState",SCMEnum.GetEnumValue("QPExeState", "01"));}

		protected override void UnauditSelfData()
		{

			DTO.SetFieldValue("ExecuteState",null);}
		public override void AutoComplementProperty()
		{
			base.AutoComplementProperty();
			// Header OrigTotalAmount and OrigTotalTaxAmount are rebuilt from the detail discount
			// and tax amounts. This is separate from the ceiling amount that CalHeadFields
			// computes.
			new SetHeadTotalAmoutProcessor(new Dictionary<string, object>
			{
				{"dto",this.DTO},
				{"detailDTOs",this.Details}
			}).Execute();
		}

		public override Ufida.T.XT.DTO.QueryPriceDTO Copy(Ufida.T.XT.DTO.QueryPriceDTO dto)
		{
			// The vendor rows are copied after base.Copy has built the header and the detail rows.
			// QueryPriceStyle must be set, because its Code is read without a null check.
			QueryPriceDTO returnDTO = base.Copy(dto);
			// 非电子议价生成的询价单，需要复制询价供应商
			if(dto.QueryPriceStyle.Code != "01")
			{
				CopyVendorDetail(returnDTO,dto);
			}
			return returnDTO;
		}
        /// <summary>
        /// 数据复制时复制表头对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override Ufida.T.XT.DTO.QueryPriceDTO CopyHeadDTO(Ufida.T.XT.DTO.QueryPriceDTO dto)
		{
			// The header copy carries the contact, terms, dates, addresses, query style,
			// stop-quote time, tax flag and totals across.
			QueryPriceDTO returnDTO =base.CopyHeadDTO(dto);
			returnDTO.Contact = dto.Contact;
			returnDTO.TelephoneNo = dto.TelephoneNo;
			returnDTO.RequireDate = dto.RequireDate;
			returnDTO.Headline = dto.Headline;
			returnDTO.BusinessTerm = dto.BusinessTerm;
			returnDTO.LastClosingPeriod = dto.LastClosingPeriod;
			returnDTO.CanPartQuotePrice = dto.CanPartQuotePrice;
			returnDTO.AcceptAddress = dto.AcceptAddress;
			returnDTO.PayTypeDescription = dto.PayTypeDescription;
			returnDTO.DeleveredConditions = dto.DeleveredConditions;
			returnDTO.RequirementToVendor = dto.RequirementToVendor;
			returnDTO.QueryPriceStyle = dto.QueryPriceStyle;
			returnDTO.StopQuotePriceTime = dto.StopQuotePriceTime;

            //单据类型DTO
			VoucherTypeDTO sourceVoucherType = dto.SourceVoucherType;
			// The requisition person and department are copied only when the source has no source
			// voucher type, or one whose ID is null or gives an empty string.
			if(string.IsNullOrEmpty(sourceVoucherType==null||sourceVoucherType.ID==null?null:sourceVoucherType.ID.ToString()))
			{
				returnDTO.RequisitionPerson = dto.RequisitionPerson;
				returnDTO.RequireDepartment = dto.RequireDepartment;
			}
			returnDTO.OrigTotalAmount = dto.OrigTotalAmount;
			returnDTO.OrigTotalTaxAmount = dto.OrigTotalTaxAmount;
			returnDTO.TaxFlag = dto.TaxFlag;
			return returnDTO;
		}
        /// <summary>
        /// 数据复制时复制表体对象
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="detailDTO"></param>
        /// <returns></returns>
        protected override Ufida.T.XT.DTO.QueryPriceDetailDTO CopyDetailDTO(Ufida.T.XT.DTO.QueryPriceDTO dto, Ufida.T.XT.DTO.QueryPriceDetailDTO detailDTO)
		{
			// Detail rows keep their bar code, ceiling price and memo, so CalHeadFields can
			// recompute the ceiling amount when the copy is saved.
			QueryPriceDetailDTO returnDTO =base.CopyDetailDTO(dto,detailDTO);
			returnDTO.InventoryBarCode = detailDTO.InventoryBarCode;
			returnDTO.OrigCeilingPrice = detailDTO.OrigCeilingPrice;
			returnDTO.DetailMemo = detailDTO.DetailMemo;
			return returnDTO;
		}
        /// <summary>
        /// 数据复制时复制表体对象list
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="detailDTO"></param>
        protected override void AddDetailDTO(Ufida.T.XT.DTO.QueryPriceDTO dto, Ufida.T.XT.DTO.QueryPriceDetailDTO detailDTO)
		{
			dto.QueryPriceDetails.Add(detailDTO);
		}

		private void CopyVendorDetail(QueryPriceDTO returnDTO, QueryPriceDTO dto)
		{
			int i =0;
			// Vendor rows with no partner, or a disabled one, are skipped. The counter grows only
			// for rows that are kept, so codes run from "0000" with no gaps. Example: with three
			// rows where the second is disabled, the codes are "0000" and "0001".
			foreach(QueryPriceVendorDetailDTO vendorDetailDTO in dto.GetVendorDetails())
			{
				if(vendorDetailDTO.Partner!=null && !vendorDetailDTO.Partner.Disabled)
				{
					QueryPriceVendorDetailDTO copyVendorDetailDTO= CopyVendorDetailDTO(returnDTO,vendorDetailDTO);
					copyVendorDetailDTO.Code = i.ToString().PadLeft(4,'0');
					i=i+1;
					AddVendorDetailDTO(returnDTO,copyVendorDetailDTO);
					returnDTO.GetVendorDetails().Add(copyVendorDetailDTO);
				}
			}
		}
		/// <summary>
		/// Adds the row to the VendorDetails list of the given DTO.
		/// </summary>
		private void AddVendorDetailDTO(Ufida.T.XT.DTO.QueryPriceDTO dto, Ufida.T.XT.DTO.QueryPriceVendorDetailDTO detailDTO)
		{
			dto.VendorDetails.Add(detailDTO);
		}
		private QueryPriceVendorDetailDTO CopyVendorDetailDTO(QueryPriceDTO dto, QueryPriceVendorDetailDTO vendorDetailDTO)
		{
			// Each copied row has Status New, so SetQuotePriceStateDefaultValue resets its quote
			// and winning flags when the copy is saved.
			QueryPriceVendorDetailDTO returnDTO = new QueryPriceVendorDetailDTO();
			returnDTO.Status = DTOStatus.New;
			returnDTO.Partner = vendorDetailDTO.Partner;
			// IdPartner is taken from the copied partner, which CopyVendorDetail has already
			// checked is not null.
			returnDTO.IdPartner = returnDTO.Partner.ID;
			returnDTO.Contact = vendorDetailDTO.Contact;
			returnDTO.TelephoneNo = vendorDetailDTO.TelephoneNo;
			// Dynamic properties of the source vendor row are carried over as well as the fixed
			// fields above.
			returnDTO.CopyDynamicPropsFromDto(vendorDetailDTO);
			return returnDTO;
		}



        /// <summary>
        /// 发布询比价处理业务逻辑
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Ufida.T.XT.DTO.QueryPriceDTO PublishQuery(Ufida.T.XT.DTO.QueryPriceDTO dto)
        {
            // The hooks run in a fixed order: new state, then save, then log. If the save throws,
            // no log entry is written.
            this.DTO = dto;
            this.OnPublishQuerying();
            this.PublishQuery();
            this.OnPublishQueryed();
            return this.DTO;
        }

        private void PublishQuerySelfData()
        {
            // The header is marked Unchanged and ExecuteState is set to code "02" before the
            // multilayer save.
            this.DTO.Status = DTOStatus.Unchanged;
            DTO.SetFieldValue("ExecuteState", SCMEnum.GetEnumValue("QPExeState", "02"));
        }
        protected virtual void OnPublishQuerying()
        {
            this.PublishQuerySelfData();
        }
        protected virtual void PublishQuery()
        {
            new Ufida.T.EAP.Domains.NewDTOPersister().SaveMultilayer(this.DTO);

        }
        protected virtual void OnPublishQueryed()
        {
            this.AddLog(this.DTO, base.Module, VoucherTypeCode, "PublishQuery", "");
              }

        /// <summary>
        /// 撤回询比价处理业务逻辑
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Ufida.T.XT.DTO.QueryPriceDTO WithdrawQuery(Ufida.T.XT.DTO.QueryPriceDTO dto)
        {
            // Follows the publish order and writes code "01", the same value that audit and
            // SetExecuteState use.
            this.DTO = dto;
            this.OnWithdrawQuerying();
            this.WithdrawQuery();
            this.OnWithdrawQueryed();
            return this.DTO;
        }

        private void WithdrawQuerySelfData()
        {
            this.DTO.Status = DTOStatus.Unchanged;
            DTO.SetFieldValue("ExecuteState", SCMEnum.GetEnumValue("QPExeState", "01"));
        }
        protected virtual void OnWithdrawQuerying()
        {
            this.WithdrawQuerySelfData();
        }
        protected virtual void WithdrawQuery()
        {
            new Ufida.T.EAP.Domains.NewDTOPersister().SaveMultilayer(this.DTO);
        }
        protected virtual void OnWithdrawQueryed()
        {
            this.AddLog(this.DTO, base.Module, VoucherTypeCode, "WithdrawQuery", "");
        }

        /// <summary>
        /// 终止询比价处理业务逻辑
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Ufida.T.XT.DTO.QueryPriceDTO StopQuery(Ufida.T.XT.DTO.QueryPriceDTO dto)
        {
            // Follows the publish order and writes code "06".
            this.DTO = dto;
            this.OnStopQuerying();
            this.StopQuery();
            this.OnStopQueryed();
            return this.DTO;
        }

        private void StopQuerySelfData()
        {
            this.DTO.Status = DTOStatus.Unchanged;
            DTO.SetFieldValue("ExecuteState", SCMEnum.GetEnumValue("QPExeState", "06"));
        }
        protected virtual void OnStopQuerying()
        {
            this.StopQuerySelfData();
        }
        protected virtual void StopQuery()
        {
            new Ufida.T.EAP.Domains.NewDTOPersister().SaveMultilayer(this.DTO);
        }
        protected virtual void OnStopQueryed()
        {
            this.AddLog(this.DTO, base.Module, VoucherTypeCode, "StopQuery", "");
              }
		/// <summary>
		/// Clears a header source voucher type that no live detail row still has. It runs on both
		/// create and update.
		/// </summary>
		private void CheckHasSourceVoucherType()
		{
			new CheckHeadSourceVoucherTypeFromDetailProcessor(new Dictionary<string, object>
			{
				{"dto",this.DTO}
			}).Execute();
		}
	}
}
