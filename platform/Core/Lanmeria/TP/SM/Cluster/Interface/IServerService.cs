// Stand-in (037): platform types of Lanmeria.TP.SM.Cluster.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.SM.Cluster.Interface
{
    public interface IServerService
    {
        dynamic Delete(params object[] args);
        dynamic Query(params object[] args);
        dynamic Create(params object[] args);
        dynamic Update(params object[] args);
        dynamic FindById(params object[] args);
    }
}
