using System.Linq;
using System.Reflection;

namespace Ufida.T.EAP.Aop
{
    /// <summary>
    /// A call of a service method that the service's interface here does not declare (the callers' newer members):
    /// the class behind the service answers it when it has a public method of that name and number of arguments;
    /// otherwise the answer is the empty one, as the registry's stand-in gives.
    /// </summary>
    public static class ServiceCall
    {
        public static object Invoke(object service, string name, object[] args)
        {
            MethodInfo method = service == null ? null : service.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((q, i) => args[i] == null || q.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            try
            {
                return method == null ? null : method.Invoke(service, args);
            }
            catch (TargetInvocationException e)
            {
                // the service's own error, as a direct call gives it
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
