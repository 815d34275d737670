/*
 * Voucher entity for other special wage settlement, type code WL20, which reuses the piece-wage
 * settlement DTOs. Validate checks each non-deleted detail for a person and copies the detail's
 * IdPieceWageSettleDTO into its live data details before base validation. Defaults set only the
 * wage type. FindByIdNoAuth loads a voucher through this entity's own NewDTOPersister and then
 * syncs references with the WL20 helper.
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

namespace Ufida.T.WL.BE {
    /// <summary>
    /// 其他专项工资结算单的业务实体
    /// </summary>
    public class OtherSpecialWageSettleVoucher : PBCVoucherBEBase<LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO> {
        protected override void Validate() {
            for (int i = 0; i < DTO.Details.Count; i++) {
                string index = ( i + 1 ).ToString( );
                if ( DTO.Details[ i ].Status != DTOStatus.Deleted ) //非删除状态下做校验
                {
                    if ( DTO.Details[ i ].Person == null ) {
                        throw new BusinessException( "WL_Voucher_00012" , index );//第{0}行，司机/员工不能为空
                    }

                    // Each non-deleted data detail is overwritten with its parent row's
                    // IdPieceWageSettleDTO, while deleted data details keep their old value. This
                    // runs inside validation, so it only happens for rows already past the person
                    // check.
                    foreach ( var detailData in DTO.Details[ i ].DataDetails ) {
                        if ( detailData.Status != DTOStatus.Deleted ) {
                            detailData.IdPieceWageSettleDTO = DTO.Details[ i ].IdPieceWageSettleDTO;
                        }
                    }
                }
            }

            base.Validate( );//一定要调用

        }

        /// <summary>
        /// 得到聚合根单据类型的单据编码
        /// </summary>
        public override string VoucherTypeCode {
            get {
                return "WL20";
            }
        }

        /// <summary>
        /// 得到聚合根单据类型的模块编码
        /// </summary>
        public override string Module {
            get {
                return "WL";
            }
        }

        /// <summary>
        /// 单据级默认值
        /// </summary>
        public override void SetVoucherDefaultInfo( ) {
            SetPriceWageType( );
        }

        /// <summary>
        /// Searches by ID through the local persister with standard level 2, loading associations
        /// only when includeAssociation is true.
        /// </summary>
        public LogisticsPieceWageSettleVoucherDTO FindByIdNoAuth(object id, bool includeAssociation)
        {
            OqlCommand command = new OqlCommand();
            command.IncludeAssociation = includeAssociation;
            command.StandardLevel = 2;
            return (LogisticsPieceWageSettleVoucherDTO)dtoPersister.SearchByID(new LogisticsPieceWageSettleVoucherDTO(), id, command);
        }

        /// <summary>
        /// Loads without associations, then fills reference properties on the result through the
        /// WL20 sync helper.
        /// </summary>
        public override LogisticsPieceWageSettleVoucherDTO FindByIdNoAuth(object id)
        {
            LogisticsPieceWageSettleVoucherDTO dtoExt = FindByIdNoAuth(id, false);
            SyncReferenceInstance.SyncReferenceProperty(dtoExt, null, true);
            return dtoExt;
        }
        /// <summary>
        /// Persister used by both FindByIdNoAuth overloads; one is created per entity instance.
        /// </summary>
        private NewDTOPersister dtoPersister = new NewDTOPersister();
        /// <summary>
        /// 单据级同步引用 
        /// </summary>
        public override ISyncReference SyncReferenceInstance {
            get {
                return new WLVoucherSysncReference( VoucherTypeCode );

            }
        }

        /// <summary>
        /// 得到系统的开始年月期间
        /// </summary>
        /// <returns></returns>
        public override PeriodDTO ThisSysInfoStartPeriod( ) {
            return WLCommon.GetWLSysStartPeriod( );
        }


        private void SetPriceWageType( ) {
            IEnumService enumSrv = ServiceFactory.getService<IEnumService>( );
            EnumItem priceWageType = enumSrv.GetEnumItembyCode( "PriceWageType" , "01" );
            // Only new or updated rows get the wage type; unlike the piece-wage voucher, no role
            // type is set on rows or data details.
            DTO.Details.ForEach( t => {
                if ( t.Status == DTOStatus.New || t.Status == DTOStatus.Updated ) {
                    t.PriceWageType = priceWageType;
                }
            } );
        }
        
    }
}
