/*
 * Assigns batches automatically to a distribution's detail rows when the SCM auto-confirm batch
 * mode is "1". AutoAllocateBatchForDistribution splits the rows into those needing allocation and
 * those kept as they are, then runs the IBatchDispatch service on the first group and merges both
 * groups. ReArrangeCode renumbers and sorts the merged rows. Cost composition quantities are then
 * updated, and the list replaces dto.DistributionDetails.
 */
using Ufida.T.DI.DTO;
using Ufida.T.DI.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.SCM.Base;
using Ufida.T.SCM.Base.Algorithm;
using Ufida.T.SCM.DTO;
using Ufida.T.ST.Interface;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.UA.DI.Common
{
    public class AllocateBatchHelper
    {
        public static void AutoAllocateBatchForDistribution(DistributionDTO dto)
        {
            if (SCMOption.AutoConfirmBatchNumberMode != "1")
                return;
            if (dto?.DistributionDetails == null || dto.DistributionDetails.Count == 0)
                return;

            var serv = ServiceFactory.getService<IBatchDispatch>();
            List<DTO> detailsForDispatch = new List<DTO>();
            List<DTO> detailsForCopy = new List<DTO>();

            foreach (DistributionDetailDTO detail in dto.DistributionDetails)
            {
                // The original code is stored as the primary code, on every row, so that
                // ReArrangeCode can rebuild it after allocation.
                detail.SetDynamicFieldValue(SCMEnum.DynamicPrimaryCode, detail.Code);
                // A promotion batch memo keeps the row unchanged even when it has no batch. Only
                // rows with neither a memo nor a batch are allocated, and their warehouse is first
                // set to the out warehouse.
                if (!string.IsNullOrEmpty(detail.PromotionBatchMemo))
                {
                    detailsForCopy.Add(detail);
                }
                else if (string.IsNullOrEmpty(detail.Batch))
                {
                    detail.Idwarehouse = detail.IdoutWarehouse;
                    detail.Warehouse = detail.OutWarehouse;
                    detailsForDispatch.Add(detail);
                }
                else
                {
                    detailsForCopy.Add(detail);
                }
            }
            var iService = ServiceFactory.getService<IDistributionVoucherService>();
            Dictionary<string, string> relatedProperties = new Dictionary<string, string> { { "UnitDTO", "Unit" } };
            iService.SyncReferenceProperty(detailsForDispatch, relatedProperties);

            // Every row in the merged result is later cast to DistributionDetailDTO, so the
            // allocation service must return rows of that type or the casts throw.
            List<DTO> result = serv.AutoAllocateBatch(detailsForDispatch, null, true);
            result.AddRange(detailsForCopy.Cast<DistributionDetailDTO>());
            result = ReArrangeCode(result);
            iService.SyncReferenceProperty(result, relatedProperties);
            var algorithmCostHelper = new AlgorithmCostHelper();
            foreach (DistributionDetailDTO ddto in result)
            {
                algorithmCostHelper.UpdateCompositionQuantity(ddto);
            }
            dto.DistributionDetails = result.Cast<DistributionDetailDTO>().ToList();
        }

        private static List<DTO> ReArrangeCode(List<DTO> details)
        {
            foreach (DTO dto in details)
            {
                object primaryCodeValue = dto.GetDynamicFieldValue(SCMEnum.DynamicPrimaryCode);
                object secondaryCodeValue = dto.GetDynamicFieldValue(SCMEnum.DynamicSecondaryCode);
                string primaryCode = primaryCodeValue == null ? string.Empty : primaryCodeValue.ToString();
                // Example: primary "0003" with secondary 2 gives "0003-2"; with no secondary the
                // code stays "0003"; a missing primary leaves just "-2".
                string secondaryCode = secondaryCodeValue == null ? string.Empty : string.Format("-{0}", secondaryCodeValue);
                string code = string.Format("{0}{1}", primaryCode, secondaryCode);
                dto.Code = code;
            }

            // Sorting by the rebuilt code places rows sharing a primary code together, for example
            // "0003" before "0003-1".
            return details.OrderBy(dto => dto.Code).ToList();
        }
    }

}
