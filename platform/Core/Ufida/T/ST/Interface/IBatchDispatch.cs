/*
 * Declares one call that takes detail DTOs, a warehouse and a direction flag and returns a list of
 * DTOs.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ST.Interface
{
    /// <summary>批号自动分配：按现存量把明细拆到批号上</summary>
    public interface IBatchDispatch
    {
        List<Ufida.T.EAP.Domains.DTO> AutoAllocateBatch(List<Ufida.T.EAP.Domains.DTO> details, object warehouse, bool isOut);
    }
}
