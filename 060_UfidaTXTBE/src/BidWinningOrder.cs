/*
 * Keeps the bid winning order voucher's business rules: defaults, save hooks, audit state, copying
 * and three state actions. Create and update first fill data source defaults, then
 * CheckHeadSourceVoucherTypeFromDetailProcessor drops a header source voucher type that no live
 * detail still carries, and only then do the base hooks run. AutoComplementProperty recomputes
 * header totals from the detail rows through SetHeadTotalAmoutProcessor. PublishQuery,
 * WithdrawQuery and StopQuery each follow the same order: set the DTO, write a new ExecuteState,
 * save it with NewDTOPersister, then log. Every step works on the DTO field that the base class
 * holds.
 */
using System.Collections.Generic;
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
	public class BidWinningOrder : AbsXTBEBase<Ufida.T.XT.DTO.BidWinningOrderDTO, Ufida.T.XT.DTO.BidWinningOrderDetailDTO>
	{
		/// <summary>
		/// Returns the live detail list of the current DTO, so changes made here change the voucher
		/// itself. AutoComplementProperty passes this list to the total processor under the
		/// "detailDTOs" key.
		/// </summary>
		public override IList<Ufida.T.XT.DTO.BidWinningOrderDetailDTO> Details
		{
			get{return DTO.BidWinningOrderDetails;}
		}
		public override string UnitName
		{
			get{return "UnitByPurchase";}
		}
		public override String VoucherTypeCode
		{
			// AddLog receives this code in each state action, so all publish, withdraw and stop
			// log entries for this voucher carry it.
			get{return "XT90";}
		}
		protected override void Create()
		{
			new NewDTOPersister().SaveMultilayer(DTO);
		}
		 
		/// <summary>
		/// Runs OnSetDefaultValue on top of the base instance, so a new order handed to a caller
		/// always starts with ExecuteState null.
		/// </summary>
		public override Ufida.T.XT.DTO.BidWinningOrderDTO GetInstance(Object args)
		{
			this.DTO = base.GetInstance(args);
			this.OnSetDefaultValue();
			return DTO;
		}
		protected override void OnSetDefaultValue()
		{
			base.OnSetDefaultValue();
			// Leaves ExecuteState unset until the order is audited or one of the state actions
			// below runs.
			DTO.ExecuteState =null;
		}

		protected override void OnCreating()
		{

			// Data source defaults come first and the source type check second, so both are
			// settled before base.OnCreating sees the header.
			this.SetDataSourceDefaultValue();
			this.CheckHasSourceVoucherType();

			base.OnCreating();
		}

		protected override void OnCreated()
		{

			base.OnCreated();
		}

		protected override void OnUpdating()
		{

			// Update repeats the create preparation, so a detail row deleted during editing can
			// still clear the header source type.
			this.SetDataSourceDefaultValue();
			this.CheckHasSourceVoucherType();

			base.OnUpdating();
		}

		protected override void OnUpdated()
		{

			base.OnUpdated();
		}



		protected override void AuditSelfData()
		{
			base.AuditSelfData();
			// Audit sets ExecuteState to the QPExeState value with code "01". UnauditSelfData sets
			// it back to null, which is also the state of a new order.
			DTO.SetFieldValue("ExecuteState",SCMEnum.GetEnumValue("QPExeState", "01"));}

		protected override void UnauditSelfData()
		{

			DTO.SetFieldValue("ExecuteState",null);}
		public override void AutoComplementProperty()
		{
			base.AutoComplementProperty();
			// Overwrites OrigTotalAmount and OrigTotalTaxAmount with sums over the rows that are
			// not deleted. Any totals typed on the header are replaced.
			new SetHeadTotalAmoutProcessor(new Dictionary<string, object>
			{
				{"dto",this.DTO},
				{"detailDTOs",this.Details}
			}).Execute();
		}

		public override Ufida.T.XT.DTO.BidWinningOrderDTO Copy(Ufida.T.XT.DTO.BidWinningOrderDTO dto)
		{
			return base.Copy(dto);
		}
        /// <summary>
        /// 数据复制时复制表头对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
		protected override Ufida.T.XT.DTO.BidWinningOrderDTO CopyHeadDTO(Ufida.T.XT.DTO.BidWinningOrderDTO dto)
		{
			// Besides the base fields, a copy keeps the required date, the headline and both
			// totals of the source order.
			BidWinningOrderDTO returnDTO =base.CopyHeadDTO(dto);
			returnDTO.RequireDate = dto.RequireDate;
			returnDTO.Headline = dto.Headline;
			returnDTO.OrigTotalAmount = dto.OrigTotalAmount;
			returnDTO.OrigTotalTaxAmount = dto.OrigTotalTaxAmount;
			return returnDTO;
		}
        /// <summary>
        /// 数据复制时复制表体对象
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="detailDTO"></param>
        /// <returns></returns>
        protected override Ufida.T.XT.DTO.BidWinningOrderDetailDTO CopyDetailDTO(Ufida.T.XT.DTO.BidWinningOrderDTO dto, Ufida.T.XT.DTO.BidWinningOrderDetailDTO detailDTO)
		{
			BidWinningOrderDetailDTO returnDTO =base.CopyDetailDTO(dto,detailDTO);
			returnDTO.InventoryBarCode = detailDTO.InventoryBarCode;

            //交货单位DTO
			if(detailDTO.Partner!=null && !detailDTO.Partner.Disabled)
			{
				returnDTO.Partner = detailDTO.Partner;
				returnDTO.Idpartner = detailDTO.Idpartner;
			}

			returnDTO.Contact = detailDTO.Contact;
			returnDTO.TelephoneNo = detailDTO.TelephoneNo;
			returnDTO.DeliveryStyle = detailDTO.DeliveryStyle;
			returnDTO.DetailMemo = detailDTO.DetailMemo;
			return returnDTO;
		}
        /// <summary>
        /// 数据复制时复制表体对象list
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="detailDTO"></param>
        protected override void AddDetailDTO(Ufida.T.XT.DTO.BidWinningOrderDTO dto, Ufida.T.XT.DTO.BidWinningOrderDetailDTO detailDTO)
		{
			// The base copy logic calls this to attach each copied row to the new order's detail
			// list.
			dto.BidWinningOrderDetails.Add(detailDTO);
		}

        /// <summary>
        /// 发布询比价处理业务逻辑
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Ufida.T.XT.DTO.BidWinningOrderDTO PublishQuery(Ufida.T.XT.DTO.BidWinningOrderDTO dto)
        {
            // The hooks run in a fixed order: new state, then save, then log. If the save throws,
            // no log entry is written. A subclass can override each step on its own.
            this.DTO = dto;
            this.OnPublishQuerying();
            this.PublishQuery();
            this.OnPublishQueryed();
            return this.DTO;
        }

        private void PublishQuerySelfData()
        {
            // The header is marked Unchanged and ExecuteState is then set with SetFieldValue to
            // code "02", before the multilayer save.
            this.DTO.Status = DTOStatus.Unchanged;
            DTO.SetFieldValue("ExecuteState", SCMEnum.GetEnumValue("QPExeState", "02"));
        }
        protected virtual void OnPublishQuerying()
        {
            this.PublishQuerySelfData();
        }
        protected virtual void PublishQuery()
        {
            // This overload takes no arguments and saves the DTO that PublishQuery(dto) has just
            // stored.
            new Ufida.T.EAP.Domains.NewDTOPersister().SaveMultilayer(this.DTO);

        }
        protected virtual void OnPublishQueryed()
        {
            // The action name passed here, "PublishQuery", tells these log entries apart from the
            // withdraw and stop entries.
            this.AddLog(this.DTO, base.Module, VoucherTypeCode, "PublishQuery", "");
              }

        /// <summary>
        /// 撤回询比价处理业务逻辑
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Ufida.T.XT.DTO.BidWinningOrderDTO WithdrawQuery(Ufida.T.XT.DTO.BidWinningOrderDTO dto)
        {
            // Follows the same order as PublishQuery. The state it writes is code "01", the value
            // that audit also sets.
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
        public virtual Ufida.T.XT.DTO.BidWinningOrderDTO StopQuery(Ufida.T.XT.DTO.BidWinningOrderDTO dto)
        {
            // Follows the same order as PublishQuery. The state it writes is code "06".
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
		/// The processor reads only the "dto" key. It may set the header SourceVoucherType to null
		/// and IsNoModify to an empty string.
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
