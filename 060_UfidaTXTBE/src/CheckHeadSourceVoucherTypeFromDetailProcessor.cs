/*
 * Clears a voucher header's source voucher type when no detail row that is not deleted still has
 * one. The header is read from the "dto" parameter as XTDTO. Nothing changes when the header has
 * no source type.
 */
using System.Collections.Generic;
using Ufida.T.SCM.BusinessApplication.Processor;
using Ufida.T.XT.DTO;

namespace Ufida.T.XT.BE
{
    public class CheckHeadSourceVoucherTypeFromDetailProcessor : BaseProcessor
    {
		public CheckHeadSourceVoucherTypeFromDetailProcessor(Dictionary<string, object> paramsDic) : base(paramsDic)
		{
		}

		public override void Execute()
		{
			this.RealExecute();
		}
		private void RealExecute()
		{
            Ufida.T.XT.DTO.XTDTO dto = this.paramsDic["dto"] as Ufida.T.XT.DTO.XTDTO;
			bool hasSourceVoucherType = false;
			if (dto.SourceVoucherType != null)
			{
                // The scan stops at the first live row with a source type. Rows marked Delete are
                // ignored, even if they have one.
                foreach (Ufida.T.XT.DTO.XTDetailDTO detailDTO in dto.GetDetails())
				{
					if (detailDTO.Status != EAP.Domains.DTOStatus.Delete && detailDTO.SourceVoucherType != null)
					{
						hasSourceVoucherType = true;
						break;
					}
				}
				// Example: the header has a source type and both of its rows are deleted, so the
				// flag stays false and the header fields are cleared.
				if (!hasSourceVoucherType)
				{
                    dto.SourceVoucherType = null;
                    dto.IsNoModify = string.Empty;
				}
			}
		}
    }
}
