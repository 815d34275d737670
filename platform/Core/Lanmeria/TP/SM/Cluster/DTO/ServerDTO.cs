// Stand-in (037): platform types of Lanmeria.TP.SM.Cluster.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.SM.Cluster.DTO
{
    public class ServerDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
