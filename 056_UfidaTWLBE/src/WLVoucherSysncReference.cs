/*
 * Reference-sync helper for the WL settlement vouchers; it maps a voucher type code to the voucher
 * name that the PBC sync base uses.
 */
using Ufida.T.WL.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.DTO;
using Ufida.T.WL.BE.SyncReference;

namespace Ufida.T.WL.BE
{
    public class WLVoucherSysncReference : PBCSyncReferenceBase<LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO>
    {
        /// <summary>
        /// Backing field for the overridden name; the constructor sets it, but it stays publicly
        /// settable.
        /// </summary>
        private string _sSyncReferenceStrVoucherName;
        public override string SyncReferenceStrVoucherName
        {
            get { return _sSyncReferenceStrVoucherName; }
            set { _sSyncReferenceStrVoucherName = value; }
        }

        /// <summary>
        /// WL10 maps to the piece-wage voucher and WL20 to the other special wage voucher. Any
        /// other code, including null, falls back to the piece-wage name.
        /// </summary>
        public WLVoucherSysncReference(string VoucherTypeCode)
        {
            switch (VoucherTypeCode)
            {
                //物流计件工资结算单
                case "WL10":
                    SyncReferenceStrVoucherName = "LogisticsPieceWageSettleVoucher";

                    break;
                //其他专项工资结算单
                case "WL20":
                    SyncReferenceStrVoucherName = "OtherSpecialWageSettleVoucher";
                 
                    break;
                default:
                    SyncReferenceStrVoucherName = "LogisticsPieceWageSettleVoucher";
                   
                    break;
            }
        }
    }
}
