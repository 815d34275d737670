/*
 * Voucher entity for piece-wage settlement, type code WL10 in module WL, built on the PBC voucher
 * base. Validate rejects any non-deleted detail row that has no person, then hands over to base
 * validation. SetVoucherDefaultInfo stamps the voucher type code and the enum-coded wage and role
 * types onto new or updated rows. Reference syncing comes from WLVoucherSysncReference and the
 * start period from WLCommon.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.PBC.BE;
using Ufida.T.SM.VoucherSetting;
using Ufida.T.WL.DTO;
using Ufida.T.PBC.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.WL.BE
{
    /// <summary>
    /// 物流计件结算单的业务实体
    /// </summary>
    public class LogisticsPieceWageSettleVoucher : PBCVoucherBEBase<LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO>
    {
        protected override void Validate()
        {
            // Row numbers in the error are one-based: the third detail (i = 2) reports row 3.
            for (int i = 0; i < DTO.Details.Count; i++)
            {
                string index = (i + 1).ToString();
                if (DTO.Details[i].Status != DTOStatus.Deleted) //非删除状态下做校验
                {
                    if (DTO.Details[i].Person == null)
                    {
                        throw new BusinessException("WL_Voucher_00012", index);//第{0}行，司机/员工不能为空
                    }
                }
            }

            // Reached only when every live detail has a person, since the first missing one
            // throws.
            base.Validate();//一定要调用

        }

        /// <summary>
        /// 得到聚合根单据类型的单据编码
        /// </summary>
        public override string VoucherTypeCode
        {
            get { return "WL10"; }
        }

        /// <summary>
        /// 得到聚合根单据类型的模块编码
        /// </summary>
        public override string Module
        {
            get { return "WL"; }
        }

        /// <summary>
        /// 单据级默认值
        /// </summary>
        public override void SetVoucherDefaultInfo()
        {
            SetLogisticsPieceWageSettleInfo();
        }

        /// <summary>
        /// 单据级同步引用 
        /// </summary>
        public override ISyncReference SyncReferenceInstance
        {
            get
            {
                // A new reference helper is built on every read, and the WL10 code picks its
                // voucher name.
                return new WLVoucherSysncReference(VoucherTypeCode);

            }
        }

        /// <summary>
        /// 得到系统的开始年月期间
        /// </summary>
        /// <returns></returns>
        public override PeriodDTO ThisSysInfoStartPeriod()
        {
            return WLCommon.GetWLSysStartPeriod();
        }

        /// <summary>
        /// 设置单据级DTO默认值
        /// </summary>
        private void SetLogisticsPieceWageSettleInfo()
        {
            IEnumService enumSrv = ServiceFactory.getService<IEnumService>();
            // Both enum items are fetched once, and the same instances are assigned to every
            // matching row.
            EnumItem priceWageType = enumSrv.GetEnumItembyCode("PriceWageType", "01");
            EnumItem pieceWorkRoleType = enumSrv.GetEnumItembyCode("PieceWorkRoleType", "02");
            DTO.VoucherTypeCode = this.VoucherTypeCode;
            DTO.Details.ForEach(t =>
            {
                // Unchanged and deleted rows keep their current values.
                if (t.Status == DTOStatus.New || t.Status == DTOStatus.Updated)
                {
                    t.PriceWageType = priceWageType;
                    t.PieceWorkRoleType = pieceWorkRoleType;
                    // Data details of a new or updated row get only the role type, and only when
                    // they are themselves new or updated.
                    t.DataDetails.ForEach(d =>
                    {
                        if (d.Status == DTOStatus.New || d.Status == DTOStatus.Updated)
                        {
                            d.PieceWorkRoleType = pieceWorkRoleType;
                        }
                    });
                }
            });
        }
    }
}
