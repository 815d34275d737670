// Stand-in (037): the members of LoginService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.Login.Service
{
    public partial class LoginService
    {
        public dynamic CancleAdminQRCodeLoginInfo(params object[] args) { return null; }
        public dynamic EncodeMD5(params object[] args) { return null; }
        public dynamic SimulationLoginByDsName(params object[] args) { return null; }
        public dynamic UnRegister(params object[] args) { return null; }
        public bool IsSSO(string identity, out Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO user) { user = null; return false; }
        public bool IsSSO(string identity) { return false; }
        /// <summary>Whether the module is bought: no purchase is recorded here (not bought).</summary>
        public bool CheckBuyModel(string model, string buyInfos = null) { return false; }
    }
}
