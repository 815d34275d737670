namespace Ufida.T.EAP.Aop
{
    /// <summary>The context of a service call: its services come from the registry.</summary>
    public class AopContext
    {
        public static AopContext Current { get; } = new AopContext();

        public T GetService<T>() { return ServiceFactory.getService<T>(); }
    }
}
