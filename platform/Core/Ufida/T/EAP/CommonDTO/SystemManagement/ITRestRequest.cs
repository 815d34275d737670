// Stand-in (037): platform types of Ufida.T.EAP.CommonDTO.SystemManagement that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.CommonDTO.SystemManagement
{
    public interface ITRestRequest
    {
        dynamic Resource { get; set; }
        dynamic AddParameter(params object[] args);
        dynamic Method { get; set; }
    }

    public enum TMethod
    {
        POST
    }
    public enum TParameterType
    {
        RequestBody, QueryString
    }
    public class TRestClientInvoice
    {
        public dynamic AddSignHeader(params object[] args) { return null; }
        public dynamic Execute(params object[] args) { return null; }
    }

    public class TRestRequest : ITRestRequest
    {
        public dynamic Resource { get; set; }
        public dynamic Method { get; set; }
        public dynamic AddParameter(params object[] args) { return null; }
    }
}
