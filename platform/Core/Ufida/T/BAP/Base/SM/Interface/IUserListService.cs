// Stand-in (037): platform types of Ufida.T.BAP.Base.SM.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.SM.Interface
{
    public interface IUserListService
    {
        dynamic FindById(params object[] args);
        dynamic Delete(params object[] args);
        dynamic FindTable(params object[] args);
    }
}
