// Stand-in (037): platform types of Ufida.T.API.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.API.Interface
{
    /// <summary>Open-API 调用日志</summary>
    public interface IOpanAPILog
    {
        Ufida.T.EAP.Data.UFTable GetAllLog(Dictionary<string, string> conditions, int currentPage, int pageSize);
    }
}
