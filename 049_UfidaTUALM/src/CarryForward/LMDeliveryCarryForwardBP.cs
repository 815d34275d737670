/*
 * Carries logistics delivery vouchers forward on top of VoucherCarryForwardTemplate, which works
 * from the voucher DTO types set in the constructor and from the two overrides below. After
 * carry-forward, LMForwardProcessor calls SetLMDeliverySourceVoucherType and then ResetDraftState
 * to adjust delivery data.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.BAP.BusinessApplication.CarryForward.DataAccess;
using static Ufida.T.BAP.BusinessApplication.CarryForward.MetaData;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.QueryParam;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.TM;
using Ufida.T.LM.DTO;
using Ufida.T.LM.Interface;
using Ufida.T.LM.Enums;
using Ufida.T.SCM.Base;
using Ufida.T.SCM.Base.Enums;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.ErrorInfo;
namespace Ufida.T.UA.LM.CarryForward
{
    /// <summary>
    /// 物流安排单结转处理
    /// </summary>
    public class LMDeliveryCarryForwardBP : VoucherCarryForwardTemplate
    {
        public LMDeliveryCarryForwardBP()
        {
            // Both types are looked up by module code and full type name and kept in base-class
            // fields.
            this.voucherDTOType = GetType("LM", "Ufida.T.LM.DTO.DeliveryDTO");
            this.voucherDetailDTOType = GetType("LM", "Ufida.T.LM.DTO.DeliveryDetailDTO");
        }

        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // No delivery is held back by a rule of this class: the list is always empty.
            IList<string> nonCarryForwardIds = new List<string>();
            return nonCarryForwardIds;
        }
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
            UpdateSelfState(nonCarryForwardIds);
        }

        /// <summary>
        /// 结转
        /// </summary>
        public override void CarryForward()
        {
            base.CarryForward();
        }

        /// <summary>
        /// 单据类型为销售出库的销售出库类型 id 改为 ST.RDRecord的单据类型id
        /// </summary>
        public void SetLMDeliverySourceVoucherType()
        {
            // Runs two updates in one batch. Detail rows whose source is a sale delivery (type
            // codes SA04 or SYS0921) get 6 or 104 depending on that delivery's isBeforeSystemInuse
            // flag. Rows whose source is an inventory record (ST1021 or SYS0932) get that record's
            // idvouchertype. Rows whose source id matches no joined record stay unchanged.
            string sqlUpdate = @" 
                            update LB set IdSourceVoucherType= case when sd.isBeforeSystemInuse=1 then 6 else 104 end  
                            from LM_Delivery_b LB inner join  SA_SaleDelivery SD on  lb.sourceVoucherId=SD.id 
                            and lb.IdSourceVoucherType in (select id from SM_VoucherType where code in ('SA04','SYS0921'))

                            update LB set IdSourceVoucherType= st.idvouchertype 
                            from LM_Delivery_b LB inner join  ST_RDRecord ST on  lb.sourceVoucherId=ST.id 
                            and lb.IdSourceVoucherType in (select id from SM_VoucherType where code in ('ST1021','SYS0932') )  ";

            NewDBSession.executeNonQuery(sqlUpdate);
        }

        public void ResetDraftState()
        {
            // Clears the kept-draft flag on every deliver tool row, with no filter.
            string sqlUpdate = "UPDATE LM_DeliverTool SET  IsDraftKept = NULL;";
            NewDBSession.executeNonQuery(sqlUpdate);
        }

    }
}
