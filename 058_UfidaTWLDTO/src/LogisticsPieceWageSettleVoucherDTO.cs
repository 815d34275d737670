/*
 * Holds a settlement voucher whose header fields come from PieceWageSettleDTO, plus two child
 * lists: Details with the settled lines and ImportDataDetails with the data rows. Both lists start
 * empty and their setters ignore null, so callers can add to them without a null check. Clone
 * copies the header through the base type, then deep-copies both lists one item at a time.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;

namespace Ufida.T.WL.DTO
{
    public class LogisticsPieceWageSettleVoucherDTO : PieceWageSettleDTO
    {
        private IList<LogisticsPieceWageSettleVoucherDetailDTO> details = new List<LogisticsPieceWageSettleVoucherDetailDTO>();

        public IList<LogisticsPieceWageSettleVoucherDetailDTO> Details
        {
            get
            {
                return this.details;
            }
            set
            {
                // Assigning null keeps the current list, so Details is never null.
                if (value == null)
                {
                    return;
                }
                this.ToChanged("details", this.details, value);
                this.details = value;
            }
        }

        private IList<LogisticsPieceWageSettleVoucherDataDetailDTO> importDataDetails = new List<LogisticsPieceWageSettleVoucherDataDetailDTO>();

        public IList<LogisticsPieceWageSettleVoucherDataDetailDTO> ImportDataDetails
        {
            get
            {
                return this.importDataDetails;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                this.ToChanged("dataDetails", this.importDataDetails, value);
                this.importDataDetails = value;
            }
        }

        public override object Clone()
        {
            // The as cast gives null if the cloned object is of another type, and the loops below
            // add to the result's lists, so they rely on it being this type.
            LogisticsPieceWageSettleVoucherDTO result = ((Ufida.T.EAP.Domains.DTO)new PieceWageSettleDTO(this, new LogisticsPieceWageSettleVoucherDTO())).Clone() as LogisticsPieceWageSettleVoucherDTO;
            foreach (LogisticsPieceWageSettleVoucherDetailDTO detail in this.details)
            {
                // Casting to the base DTO does not bypass the override: Clone is virtual, so the
                // detail's own Clone runs and copies its DataDetails too.
                result.Details.Add((LogisticsPieceWageSettleVoucherDetailDTO)((Ufida.T.EAP.Domains.DTO)detail).Clone());
            }
            foreach (LogisticsPieceWageSettleVoucherDataDetailDTO dataDetail in this.importDataDetails)
            {
                result.ImportDataDetails.Add((LogisticsPieceWageSettleVoucherDataDetailDTO)dataDetail.Clone());
            }
            return result;
        }
    }
}
