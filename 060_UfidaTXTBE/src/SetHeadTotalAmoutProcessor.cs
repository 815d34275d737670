/*
 * Recomputes a voucher header's OrigTotalAmount and OrigTotalTaxAmount from its detail rows.
 * Execute reads only the "dto" parameter, as XTDTO, and takes the rows from GetDetails.
 */
using System.Collections.Generic;
using Ufida.T.XT.DTO;

namespace Ufida.T.XT.BE
{
	public class SetHeadTotalAmoutProcessor : Ufida.T.SCM.BusinessApplication.Processor.BaseProcessor
	{ 
		public SetHeadTotalAmoutProcessor(Dictionary<string, object> paramsDic) : base(paramsDic)
		{
		}

		public override void Execute()
		{
			Ufida.T.XT.DTO.XTDTO dto = this.paramsDic["dto"] as Ufida.T.XT.DTO.XTDTO;

			RealExecute(dto);
		}

		private void RealExecute(Ufida.T.XT.DTO.XTDTO dto)
		{
			// Both sums start at 0 rather than null, so a voucher with no rows, or only deleted
			// ones, gets totals of 0.
			decimal? totalAmount = new decimal?(0M), totalAmountTax = new decimal?(0M);
			foreach (Ufida.T.XT.DTO.XTDetailDTO detailDTO in dto.GetDetails())
			{
				if (detailDTO.Status != EAP.Domains.DTOStatus.Delete)
				{
					// Rows marked Delete are skipped, and null amounts count as 0. Example:
					// discount amounts 100 and null give a total of 100.
					totalAmount = totalAmount + detailDTO.OrigDiscountAmount.GetValueOrDefault();
					totalAmountTax = totalAmountTax + detailDTO.OrigTaxAmount.GetValueOrDefault();
				}
			}
			dto.OrigTotalAmount = totalAmount;
			dto.OrigTotalTaxAmount = totalAmountTax;
		}
	}
}
