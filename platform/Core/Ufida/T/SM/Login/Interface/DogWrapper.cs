// Stand-in (037): platform types of Ufida.T.SM.Login.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.Login.Interface
{
    public class DogWrapper : IDogWrapper
    {
        /// <summary>The licence device: none is plugged in here (no dongle, no service period, no bought seats).</summary>
        public string GetMyDogIDString() { return string.Empty; }
        public string GetMyDogBarcodeString() { return string.Empty; }
        public dynamic GetCloudInfo(params object[] args) { return null; }
        public bool IsHasDog(object versionType = null) { return false; }
        public int GetBuyAccountCount() { return 0; }
        public int GetUserCount(params object[] args) { return 0; }
        public Ufida.T.EAP.Aop.BackService.CustomerInfo GetCustomer() { return new Ufida.T.EAP.Aop.BackService.CustomerInfo(); }
        public DateTime MyServiceTime() { return DateTime.MinValue; }
        public int MyServiceType() { return 0; }
        /// <summary>The service period against today: over (-1).</summary>
        public int CompareTimeRes() { return -1; }
    }
}
