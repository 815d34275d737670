// Stand-in (037): the members of IDogWrapper that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Login.Interface
{
    public partial interface IDogWrapper
    {
        dynamic GetCloudInfo(params object[] args);
        string GetMyDogBarcodeString();
        bool IsHasDog(object versionType = null);
        int GetBuyAccountCount();
        int GetUserCount(params object[] args);
        DateTime MyServiceTime();
        int CompareTimeRes();
        Ufida.T.EAP.Aop.BackService.CustomerInfo GetCustomer();
        int MyServiceType();
    }
}
