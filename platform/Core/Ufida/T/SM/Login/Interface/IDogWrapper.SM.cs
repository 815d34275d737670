// Stand-in (037): the members of IDogWrapper that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Login.Interface
{
    public partial interface IDogWrapper
    {
        dynamic GetMyDogBarcodeString(params object[] args);
        dynamic GetCloudInfo(params object[] args);
        dynamic IsHasDog(params object[] args);
        dynamic GetBuyAccountCount(params object[] args);
        dynamic GetUserCount(params object[] args);
        dynamic GetCustomer(params object[] args);
        dynamic MyServiceTime(params object[] args);
        dynamic MyServiceType(params object[] args);
        dynamic CompareTimeRes(params object[] args);
    }
}
