using System;
using System.Collections.Generic;

namespace Ufida.T.RE.Interface
{
    public interface INewRetail
    {
        Ufida.T.RE.DTO.RetailDTO CreateRetailForProjectConsume(Ufida.T.RE.DTO.RetailDTO retail);
        void MergeRetailDTO(Ufida.T.RE.DTO.RetailDTO retail);
        void RunCashBackPromotion(Ufida.T.PR.DTO.RetailPromotionReturnDTO promotion, Ufida.T.RE.DTO.RetailDTO retail);
        void UpdateRetailDetailPromotion(Ufida.T.RE.DTO.RetailDetailDTO detail, Ufida.T.PR.DTO.RetailPromotionReturnDTO promotion);
    }
}
