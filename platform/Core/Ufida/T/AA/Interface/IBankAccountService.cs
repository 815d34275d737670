using System;
using System.Collections.Generic;

namespace Ufida.T.AA.Interface
{
    public interface IBankAccountService
    {
        Ufida.T.AA.DTO.BankAccountDTO FindById(object id);
    }
}
