/*
 * Tests the app installer service's file copy and its `Invoke`, both through an instance made in a
 * separate application domain and through a direct instance. Each test instance gets a new temp
 * folder. A failed copy raises a plain Exception whose message names the source and the target.
 */
using System;
using System.IO;
using Ufida.T.SM.Top.Interface;
using Ufida.T.SM.Top.Service;
using Xunit;

namespace Ufida.T.Tests.Top
{
    /// <summary>J097: the app installer in an application domain of its own.</summary>
    public class TopAppServiceTests
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "top-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void J097_CopyDlltoServer_copies_Invoke_needs_the_package_dll()
        {
            AppDomain domain = AppDomain.CreateDomain("TopApp");
            // The service is created from its assembly file inside the new domain and used only
            // through the interface.
            ITopAppNewAppDomainObjectService service = (ITopAppNewAppDomainObjectService)domain.CreateInstanceFromAndUnwrap(
                typeof(TopAppNewAppDomainObjectService).Assembly.Location, typeof(TopAppNewAppDomainObjectService).FullName);
            File.WriteAllText(folder + "/a.dll", "dll");
            service.CopyDlltoServer(folder + "/a.dll", folder + "/b.dll");
            Assert.Equal("dll", File.ReadAllText(folder + "/b.dll"));
            service.InitPath(folder, folder);
            // With both paths set to a folder that has no package dll, `Invoke` throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => service.Invoke("app1", "Data Source=127.0.0.1", false));
            AppDomain.Unload(domain);
        }

        [Fact]
        public void CopyDlltoServer_of_a_missing_file_fails_with_both_paths()
        {
            Exception ex = Assert.Throws<Exception>(() => new TopAppNewAppDomainObjectService().CopyDlltoServer(folder + "/x.dll", folder + "/y.dll"));
            // The message begins with the source path, 拷贝到, the target path and 失败, in that order.
            Assert.StartsWith(folder + "/x.dll拷贝到" + folder + "/y.dll失败", ex.Message);
        }

        [Fact]
        public void CopyDlltoServer_that_fails_over_an_older_copy_fails_too()
        {
            File.WriteAllText(folder + "/y.dll", "old");
            // An older file already at the target does not turn the copy of a missing source into
            // a success.
            Assert.Throws<Exception>(() => new TopAppNewAppDomainObjectService().CopyDlltoServer(folder + "/x.dll", folder + "/y.dll"));
        }
    }
}
