// Stand-in (037): platform types of Ufida.T.SM.CarryForward.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.CarryForward.Interface
{
    public interface ICarryForward
    {
        dynamic CheckCarryForward(params object[] args);
        dynamic SaveCarryForward(params object[] args);
        dynamic CheckSave(params object[] args);
        dynamic GetMinReserveCloudAccounts(params object[] args);
        Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO GetCarryForwardById(int id);
        dynamic GetCurrentCarryForward(params object[] args);
        dynamic GetCarryForwardLog(params object[] args);
        dynamic GetCarryForwardLogCount(params object[] args);
        dynamic GetCarryForwardCount(params object[] args);
        dynamic CancelCarryForward(params object[] args);
        dynamic RecoverFailedAccount(params object[] args);
        dynamic SendErrorMail(params object[] args);
    }
}
