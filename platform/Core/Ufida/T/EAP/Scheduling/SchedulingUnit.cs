namespace Ufida.T.EAP.Scheduling
{
    /// <summary>A unit the task service runs on its schedule.</summary>
    public abstract class SchedulingUnit
    {
        public abstract void run();

        /// <summary>The accounts of this server (cAcc_num, cAcc_Name) that the unit runs for; one node runs here, so every account of EAP_Account.</summary>
        protected System.Data.DataTable GetCurentServerDataBase(string productClass)
        {
            return Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession(Ufida.T.EAP.Dal.DBSessionFactory.SystemDataSource).findDataTable("select cAcc_Num as cAcc_num, cAcc_Name from EAP_Account order by cAcc_Num");
        }
    }

    /// <summary>Marks a scheduled unit that runs by itself.</summary>
    public interface ISchedulingAutoService
    {
    }
}
