using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Interface
{
    public interface IStore
    {
        Ufida.T.AA.DR.DTO.StoreDTO FindById(object id);
    }
}
