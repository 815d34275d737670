// Stand-in (037): the members of IUser that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    public partial interface IUser
    {
        string CDKey { get; set; }
        bool IsAdmin { get; set; }
        string Account { get; set; }
    }
}
