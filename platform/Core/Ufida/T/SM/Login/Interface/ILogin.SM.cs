// Stand-in (037): the members of ILogin that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.Login.Interface
{
    public partial interface ILogin
    {
        dynamic SimulationLoginByDsName(params object[] args);
        dynamic EncodeMD5(params object[] args);
        dynamic CancleAdminQRCodeLoginInfo(params object[] args);
        dynamic UnRegister(params object[] args);
        bool IsSSO(string identity, out Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO user);
        bool IsSSO(string identity);
        bool CheckBuyModel(string model, string buyInfos = null);
    }
}
