// Stand-in (037): platform types of Ufida.T.SM.CommonInterface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.CommonInterface
{
    public interface IPOSBack
    {
        dynamic GetBackupPlans(params object[] args);
        dynamic CheckExistID(params object[] args);
        dynamic DeleteBackupPlan(params object[] args);
    }

    public interface ITaskService
    {
        dynamic GetLockTimeSetting(params object[] args);
        dynamic UpdateLockTimeSetting(params object[] args);
    }
}
