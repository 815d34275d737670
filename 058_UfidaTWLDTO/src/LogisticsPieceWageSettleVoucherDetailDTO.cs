/*
 * Extends the settlement detail line with a reference to its voucher, a free-text summary string
 * and a list of data rows. The list starts empty and ignores null assignment. Clone copies the
 * base part, then clones the voucher reference and every data row, so the copy shares no rows with
 * the source.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;


namespace Ufida.T.WL.DTO
{
    public class LogisticsPieceWageSettleVoucherDetailDTO : PieceWageSettleDetailDTO
    {
        private PieceWageSettleDTO logisticsPieceWageSettleVoucher;
        private string dataDetailsProjects;
        public PieceWageSettleDTO LogisticsPieceWageSettleVoucher
        {
            get { return this.logisticsPieceWageSettleVoucher; }
            set
            {
                this.ToChanged("logisticsPieceWageSettleVoucher", this.logisticsPieceWageSettleVoucher, value);
                this.logisticsPieceWageSettleVoucher = value;
            }
        }
        private IList<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetails = new List<LogisticsPieceWageSettleVoucherDataDetailDTO>();
        public IList<LogisticsPieceWageSettleVoucherDataDetailDTO> DataDetails
        {
            get
            {
                return this.dataDetails;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                this.ToChanged("dataDetails", this.dataDetails, value);
                this.dataDetails = value;
            }
        }

        /// <summary>
        ///<para>明细汇总</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string DataDetailsProjects
        {
            get { return this.dataDetailsProjects; }
            set
            {
                this.ToChanged("dataDetailsProjects", this.dataDetailsProjects, value);
                this.dataDetailsProjects = value;
            }
        }
        public override object Clone()
        {
            // The base fields are copied by wrapping this object and a fresh instance in a
            // PieceWageSettleDetailDTO and cloning that. The as cast gives null if the result is
            // of another type.
            LogisticsPieceWageSettleVoucherDetailDTO result =  ((Ufida.T.EAP.Domains.DTO)new PieceWageSettleDetailDTO(this, new LogisticsPieceWageSettleVoucherDetailDTO())).Clone() as LogisticsPieceWageSettleVoucherDetailDTO;
            if (logisticsPieceWageSettleVoucher != null)
            {
                result.logisticsPieceWageSettleVoucher = (PieceWageSettleDTO)((Ufida.T.EAP.Domains.DTO)this.logisticsPieceWageSettleVoucher).Clone();
            }
            result.dataDetailsProjects = this.dataDetailsProjects;
            foreach (LogisticsPieceWageSettleVoucherDataDetailDTO dataDetail in dataDetails)
            {
                // Each row's Clone also clones its PieceWageSettleDetail, which comes back here,
                // so the copy finishes only if those row-to-line references form no cycle.
                result.dataDetails.Add((LogisticsPieceWageSettleVoucherDataDetailDTO)dataDetail.Clone());
            }
            return result;
        }
    }
}
