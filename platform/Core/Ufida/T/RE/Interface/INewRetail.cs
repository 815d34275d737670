using System;
using System.Collections.Generic;

namespace Ufida.T.RE.Interface
{
    public partial interface INewRetail
    {
        Ufida.T.RE.DTO.RetailDTO CreateRetailForProjectConsume(Ufida.T.RE.DTO.RetailDTO retail);
    }
}
