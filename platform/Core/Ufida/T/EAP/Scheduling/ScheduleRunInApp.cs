namespace Ufida.T.EAP.Scheduling
{
    /// <summary>The program that runs the schedules of the system database.</summary>
    public enum ScheduleRunInApp
    {
        None,
        TaskService
    }
}
