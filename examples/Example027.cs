using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Scheduling;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 027: runs a scheduled member unit as the task service would (J071 MemberAtuoUpgradeService, J074 MemberStorageAuditServices,
    /// J075 DownLoadMemberStorageFromUMemberServices) over the accounts of EAP_Account. Input: the unit's class name.
    /// </summary>
    public static class Example027
    {
        public static void Run(string[] input)
        {
            SchedulingUnit unit = (SchedulingUnit)Activator.CreateInstance(Type.GetType("Ufida.T.ME.Service." + input[0] + ", Ufida.T.ME.Service", true));
            unit.run();
            Console.WriteLine(input[0] + " ran over " + DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findValue("select count(*) from EAP_Account where cState in (1,2)") + " account(s)");
        }
    }
}
