/*
 * Exercises the DB server agent's service methods in its own folder, named through
 * TPLUS_DBServerFolder, with no SQL Server reachable. Database jobs are therefore expected to
 * return false after their file work is done. Agent starts the network host at most once per
 * process, for the tests that go through the adapter. The other tests call DBOperatorService in
 * process and build backups with Zip. Unpacked and saved files are looked up through
 * DBServerOperatorHelper.GetDataDirectory, which points at the Data folder under the test folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Ufida.T.SM.DBServerOperator.Service;
using Ufida.T.SM.DBServerOperator.ServiceAdapter;
using Ufida.T.SM.DBServerOperator.Util;
using Xunit;

namespace Ufida.T.Tests.DBServerOperator
{
    /// <summary>The DB server agent published once for the tests (tcp://127.0.0.1:8099).</summary>
    public static class Agent
    {
        /// <summary>
        /// Static, so every test class that calls Publish shares one started host. The flag is set
        /// only after Start returns, so a Start that throws leaves it false.
        /// </summary>
        private static bool published;

        public static void Publish()
        {
            if (!published) DBServerHost.Start();
            published = true;
        }
    }

    /// <summary>J092-J096: the DB server agent in its own Data folder; SQL Server (sa@localhost) is not here, so its jobs stop at the connection.</summary>
    public class DBOperatorServiceTests
    {
        /// <summary>
        /// A new GUID-named folder for each test instance.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbserver-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly DBOperatorService service = new DBOperatorService();

        public DBOperatorServiceTests()
        {
            // Points the agent at this test's folder before any service call is made.
            Environment.SetEnvironmentVariable("TPLUS_DBServerFolder", folder);
        }

        /// <summary>
        /// The archive must be disposed before ToArray, because disposing writes the zip's central
        /// directory. leaveOpen keeps the memory stream usable afterwards.
        /// </summary>
        private static byte[] Zip(string entry, string text)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open())) writer.Write(text);
            return stream.ToArray();
        }

        [Fact]
        public void J092_CreateAccDataBase_and_CreateSysDataBase_unpack_the_backup_then_stop_at_SQL_Server()
        {
            // Both calls return false at the database step, but the check below shows each backup
            // was already unpacked into the data folder under its entry name.
            Assert.False(service.CreateAccDataBase(Zip("Acc001", "bak"), "Acc001", "", "pc"));
            Assert.False(service.CreateSysDataBase(Zip("CALVERIXSystem", "bak"), "pc"));
            string data = DBServerOperatorHelper.GetDataDirectory();
            Assert.True(File.Exists(data + "\\Acc001") && File.Exists(data + "\\CALVERIXSystem"));
        }

        [Fact]
        public void A_file_that_is_no_zip_or_lacks_the_entry_is_answered_false()
        {
            // Bytes that are not a zip make the call return false rather than throw.
            Assert.False(service.CreateAccDataBase(Encoding.UTF8.GetBytes("not a zip"), "Bad", "", "pc"));
            File.WriteAllBytes(folder + "/Acc001.zip", Zip("Acc001", "bak"));
            UnZipUtility unzip = new UnZipUtility { ToDeCompressFile = folder + "/Acc001.zip", DeCompressPath = folder };
            // Asking for an entry the archive lacks returns false; the entry that exists unpacks.
            Assert.False(unzip.UnZipFile("Acc002"));
            Assert.True(unzip.UnZipFile("Acc001"));
        }

        [Fact]
        public void J093_BackUpDataBase_stops_at_SQL_Server_CreateDataBakFile_packs_what_GetBackUpFileAdditionalInfo_reads()
        {
            // The backup fails at SQL Server. A plain file named Acc001 is then written to be
            // packed instead.
            Assert.False(service.BackUpDataBase("Acc001", "Acc001", folder, "pc"));
            File.WriteAllText(folder + "\\Acc001", "bak");
            string err = null;
            Assert.True(service.CreateDataBakFile(folder, "Acc001.zip", "<info/>", "Acc001", ref err, "pc"));
            // Reads back the additional-info text that CreateDataBakFile packed, unpacking into a
            // subfolder of the test folder.
            Assert.Equal("<info/>", service.GetBackUpFileAdditionalInfo(folder + "\\Acc001.zip", folder + "\\unpack\\", "pc"));
        }

        [Fact]
        public void J094_SaveData_in_chunks_ReadData_GetDirectoryInfoList()
        {
            byte[] data = Encoding.UTF8.GetBytes("0123456789");
            // First chunk: 4 of 10 bytes at offset 0, not marked last, so the result is an empty
            // string. The last chunk, 6 bytes at offset 4, returns the saved path that ReadData
            // then opens.
            Assert.Equal("", service.SaveData(data.Take(4).ToArray(), 10, 0, false, "b.zip", "pc"));
            string saved = service.SaveData(data.Skip(4).ToArray(), 10, 4, true, "b.zip", "pc");
            using (StreamReader reader = new StreamReader(service.ReadData(saved, "pc"))) Assert.Equal("0123456789", reader.ReadToEnd());
            // After saving, the test folder holds only the Data subfolder, so chunks are stored
            // under Data.
            Assert.Equal(new[] { "Data" }, service.GetDirectoryInfoList(folder, "pc").Values);
        }

        [Fact]
        public void ReadData_serves_files_of_the_agents_Data_folder_only()
        {
            File.WriteAllText(folder + "/notes.txt", "notes");
            // A file outside the Data folder gives null instead of a stream.
            Assert.Null(service.ReadData(folder + "/notes.txt", "pc"));
        }

        [Fact]
        public void J095_the_adapter_reaches_the_published_agent_its_disks_need_WMI()
        {
            Agent.Publish();
            // The adapter reaches the published host on loopback and reports the same data
            // directory as the in-process helper.
            DBServiceAdapter adapter = new DBServiceAdapter("127.0.0.1");
            Assert.Equal(DBServerOperatorHelper.GetDataDirectory(), adapter.GetDataDirectory());
            adapter.CheckNetConnection("127.0.0.1");
            // Disk details need WMI, so DBServerEntironment throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => service.DBServerEntironment("pc"));
        }

        [Fact]
        public void J096_SetDBAdministratorPassword_keeps_it_in_the_registry()
        {
            // The password is read back from the registry, not from the service.
            Assert.True(service.SetDBAdministratorPassword("pc", "Secret1"));
            Assert.Equal("Secret1", RegistryHelper.ReadSaPassword());
        }
    }
}
