// Stand-in (037): platform types of Lanmeria.TP.SM.Cluster.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using Lanmeria.TP.SM.Cluster.DTO;

namespace Lanmeria.TP.SM.Cluster.Interface
{
    public interface IServerService
    {
        void Delete(ServerDTO dto);
        Ufida.T.EAP.Data.UFTable Query(string where);
        void Create(ServerDTO dto);
        void Update(ServerDTO dto);
        ServerDTO FindById(string id);
    }
}
