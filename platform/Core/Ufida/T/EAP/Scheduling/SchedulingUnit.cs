namespace Ufida.T.EAP.Scheduling
{
    /// <summary>A job the task service runs on its schedule.</summary>
    public abstract class SchedulingUnit
    {
        public abstract void run();
    }
}
