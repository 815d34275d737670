/*
 * Declares a stock check on a whole RetailDTO, answered with AvailableFeedBackEntity's IsEnough
 * flag.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.RE.Interface
{
    public interface INewRetailBaseInfo
    {
        Ufida.T.RE.DTO.AvailableFeedBackEntity InventoryAvailableQuantityCheck(Ufida.T.RE.DTO.RetailDTO dto);
    }
}
