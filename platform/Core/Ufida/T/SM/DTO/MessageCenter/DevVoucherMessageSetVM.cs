// Stand-in (037): platform types of Ufida.T.SM.DTO.MessageCenter that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.MessageCenter
{
    public class DevVoucherMessageSetVM
    {
    }

    public interface IDevVoucherMessageSet
    {
        dynamic VerifyUrl(params object[] args);
        dynamic SaveCallbackInfo(params object[] args);
        dynamic ClearCallBackInfo(params object[] args);
        dynamic GetAll(params object[] args);
        dynamic GetAccount(params object[] args);
        dynamic GetMoudule(params object[] args);
        dynamic GetVoucher(params object[] args);
        dynamic GetSendActionByMenu(params object[] args);
        dynamic GetCallbackInfo(params object[] args);
        dynamic CheckSignature(params object[] args);
        dynamic Save(params object[] args);
        dynamic IsExist(params object[] args);
        dynamic Delete(params object[] args);
    }
}
