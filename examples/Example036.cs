/*
 * Loads the app-installation service into an AppDomain of its own and drives it through a proxy:
 * paths first, then a DLL copy, then an invoke, after which the domain is unloaded.
 */
using System;
using System.IO;
using Ufida.T.SM.Top.Interface;
using Ufida.T.SM.Top.Service;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 036: install an open-platform app package in an application domain of its own (J097).
    /// Input: unzipPath dllRunPath sourceDll targetDll.
    /// </summary>
    public static class Example036
    {
        public static void Run(string[] input)
        {
            AppDomain domain = AppDomain.CreateDomain("TopApp");
            // CreateInstanceFromAndUnwrap loads the service's assembly into the new domain and
            // returns a proxy cast to the interface, so every call crosses the domain boundary.
            ITopAppNewAppDomainObjectService service = (ITopAppNewAppDomainObjectService)domain.CreateInstanceFromAndUnwrap(
                typeof(TopAppNewAppDomainObjectService).Assembly.Location, typeof(TopAppNewAppDomainObjectService).FullName);
            service.InitPath(input[0], input[1]);
            service.CopyDlltoServer(input[2], input[3]);
            Console.WriteLine("CopyDlltoServer: " + File.Exists(input[3]));
            // An exception from Invoke is printed rather than thrown, so the domain below is still
            // unloaded.
            try
            {
                Console.WriteLine("Invoke: " + service.Invoke("app1", "Data Source=127.0.0.1", false));
            }
            catch (Exception e)
            {
                Console.WriteLine("Invoke: " + e.GetType().Name + ": " + e.Message);
            }
            AppDomain.Unload(domain);
        }
    }
}
