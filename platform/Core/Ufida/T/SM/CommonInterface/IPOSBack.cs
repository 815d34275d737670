// Stand-in (037): platform types of Ufida.T.SM.CommonInterface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.CommonInterface
{
    /// <summary>POS 的备份计划</summary>
    public interface IPOSBack
    {
        Ufida.T.EAP.Data.UFTable GetBackupPlans();
        bool CheckExistID(string id);
        void DeleteBackupPlan(string planId);
    }

    public interface ITaskService
    {
        string GetLockTimeSetting();
        dynamic UpdateLockTimeSetting(params object[] args);
    }
}
