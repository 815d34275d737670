// Stand-in (037): platform types of Lanmeria.TP.SM.Cluster.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.SM.Cluster.DTO
{
    /// <summary>An application server of the cluster: the columns of the server list (MaintenanceServer).</summary>
    public class ServerDTO : Ufida.T.EAP.Domains.DTO
    {
        public string IP { get; set; }
        public string ServiceType { get; set; }
        public string OutIP { get; set; }
        public string CPU { get; set; }
        public string Memory { get; set; }
        public string ServerStatus { get; set; }
        public string Memo { get; set; }
    }
}
