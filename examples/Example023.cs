/*
 * Registers account 1 as data source UFTData_1 and replaces all expense apportionment plans with
 * one plan. That plan's CycleTime is the given hour plus ":00". The scheduling service then runs,
 * and every recorded run result is printed.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.IR.Service;

namespace Ufida.T.Examples
{
    /// <summary>023: the scheduled expense-apportionment run for every account (J061). Input: data folder, plan hour (e.g. 0 runs a daily plan now).</summary>
    public static class Example023
    {
        public static void Run(string[] input)
        {
            DBSessionFactory.UseDataFolder(input[0]);
            DBSession sys = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            // The row is deleted before it is inserted, so reruns do not duplicate account 1.
            sys.executeNonQuery("delete from EAP_Account where cAcc_Num=1");
            sys.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'demo','UFTData_1')");
            DBSession acc = DBSessionFactory.getDBSession("UFTData_1");
            acc.executeNonQuery("delete from CPM_ExpenseApportionePlan");
            // The hour is passed as text, so input "0" becomes "0:00".
            acc.executeNonQuery("insert into CPM_ExpenseApportionePlan(id,code,name,disabled,voucherstate,idIsAutoRun,idCycleTypeId,CycleTime,CycleDay) values(1,'P01','daily plan',0,189,'140','56738',@t,'1')", new SqlParameter("@t", input[1] + ":00"));
            new SchedulingAutoCalcelService().run();
            // The result table is never cleared, so rows from earlier runs print as well, in id
            // order.
            foreach (System.Data.DataRow r in acc.findDataTable("select idPlan,RunningResult,FailureReason,Runner,IsManual from CPM_ExpenseApportionePlanRunResult order by id").Rows)
                Console.WriteLine("plan " + r[0] + ": " + r[1] + " (" + r[2] + ") by " + r[3] + ", manual " + r[4]);
        }
    }
}
