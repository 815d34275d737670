using System;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Scheduling;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 027: runs a scheduled member unit as the task service would (J071 MemberAtuoUpgradeService, J074 MemberStorageAuditServices,
    /// J075 DownLoadMemberStorageFromUMemberServices) over the accounts of EAP_Account, then shows the account's member storage
    /// vouchers. Input: the unit's class name [SQL file run on CALVERIXSystem first] [SQL file run on acc1 first].
    /// </summary>
    public static class Example027
    {
        public static void Run(string[] input)
        {
            // the account's enumerations (eap_enum), not another example's
            ServiceFactory.Register(typeof(IEnumService), new EnumService());
            if (input.Length > 1) DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).executeNonQuery(File.ReadAllText(input[1]));
            if (input.Length > 2) DBSessionFactory.getDBSession("acc1").executeNonQuery(File.ReadAllText(input[2]));
            SchedulingUnit unit = (SchedulingUnit)Activator.CreateInstance(Type.GetType("Ufida.T.ME.Service." + input[0] + ", Ufida.T.ME.Service", true));
            unit.run();
            foreach (System.Data.DataRow row in DBSessionFactory.getDBSession("acc1").findDataTable("select code, poststate from ME_MemberStorage").Rows)
                Console.WriteLine(row["code"] + " poststate " + row["poststate"]);
        }
    }
}
