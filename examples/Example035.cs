/*
 * Exercises the DB server agent's operations, one command word per run, with the machine name as
 * the caller id that most calls pass. `host` publishes the service and blocks; the other words
 * call a local DBOperatorService directly, and `env` also reaches a server by host name through
 * DBServiceAdapter. `backup` chains three calls: a backup into a directory, packing it into a
 * package file there, and reading the package's additional info into an unpack folder below it.
 * `files` uploads a file in two chunks and then reads it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ufida.T.SM.DBServerOperator.Service;
using Ufida.T.SM.DBServerOperator.ServiceAdapter;
using Ufida.T.SM.DBServerOperator.Util;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 035: the DB server agent. Input: `host` (publish it until killed), `create zip dbName` (J092), `sys zip`,
    /// `backup dir dbName package` (J093), `files file` (J094), `env host` (J095), `sapwd password` (J096).
    /// </summary>
    public static class Example035
    {
        public static void Run(string[] input)
        {
            DBOperatorService service = new DBOperatorService();
            // err receives CreateDataBakFile's error text through ref; it starts empty, so a
            // success prints nothing after the result.
            string id = Environment.MachineName, err = "";
            switch (input[0])
            {
                case "host":
                    DBServerHost.Start();
                    Console.WriteLine("DBOperatorService at tcp://127.0.0.1:{0}/{1}", DBServerHost.Port, DBServerHost.ObjectUri);
                    // Sleeping forever keeps the process and the published service alive; the
                    // break after it is never reached.
                    Thread.Sleep(Timeout.Infinite);
                    break;
                case "create":
                    // Create and restore are both given the same zip bytes and database name, one
                    // after the other.
                    Console.WriteLine("CreateAccDataBase: " + service.CreateAccDataBase(File.ReadAllBytes(input[1]), input[2], "", id));
                    Console.WriteLine("RestoreAccDataBase: " + service.RestoreAccDataBase(File.ReadAllBytes(input[1]), input[2], id));
                    break;
                case "sys":
                    Console.WriteLine("CreateSysDataBase: " + service.CreateSysDataBase(File.ReadAllBytes(input[1]), id));
                    break;
                case "backup":
                    input[1] = Path.GetFullPath(input[1]); // the agent takes its server's full path: Mono maps the "\\" the code adds only in a full path
                    Console.WriteLine("BackUpDataBase: " + service.BackUpDataBase(input[2], input[2], input[1], id));
                    Console.WriteLine("CreateDataBakFile: " + service.CreateDataBakFile(input[1], input[3], "<account>" + input[2] + "</account>", input[2], ref err, id) + " " + err);
                    // The package path is rebuilt as the directory, a backslash and the package
                    // name given to CreateDataBakFile, and the info is unpacked into an unpack
                    // subfolder of that directory.
                    Console.WriteLine("GetBackUpFileAdditionalInfo: " + service.GetBackUpFileAdditionalInfo(input[1] + "\\" + input[3], input[1] + "\\unpack\\", id));
                    break;
                case "files":
                    byte[] data = File.ReadAllBytes(input[1]);
                    // Integer division makes the first chunk the shorter one for an odd length: 5
                    // bytes split into 2 and then 3.
                    int half = data.Length / 2;
                    // Each chunk carries the total length and its own offset, with the flag false
                    // for the first and true for the last; only the second call's return value,
                    // the saved path, is kept.
                    service.SaveData(data.Take(half).ToArray(), data.Length, 0, false, Path.GetFileName(input[1]), id);
                    string saved = service.SaveData(data.Skip(half).ToArray(), data.Length, half, true, Path.GetFileName(input[1]), id);
                    Console.WriteLine("SaveData: " + saved);
                    using (Stream stream = service.ReadData(saved, id)) Console.WriteLine("ReadData: " + stream.Length + " bytes");
                    // Lists the directories one level above the folder of the saved file.
                    foreach (var dir in service.GetDirectoryInfoList(Path.GetDirectoryName(saved) + "/..", id)) Console.WriteLine("GetDirectoryInfoList: " + dir.Value);
                    break;
                case "env":
                    DBServiceAdapter adapter = new DBServiceAdapter(input[1]);
                    Console.WriteLine("GetDataDirectory: " + adapter.GetDataDirectory());
                    Console.WriteLine("CheckNetWork: " + adapter.CheckNetConnection(Environment.MachineName));
                    foreach (var counter in service.GetMemoryInfo()) Console.WriteLine("GetMemoryInfo: " + counter.Key + " " + counter.Value);
                    // A failure here prints the exception's type and message, and the run still
                    // ends normally.
                    try
                    {
                        Console.WriteLine("DBServerEntironment: " + service.DBServerEntironment(id).Count + " disks");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("DBServerEntironment: " + e.GetType().Name + ": " + e.Message);
                    }
                    break;
                case "sapwd":
                    // The password is set and then read back from the registry, so the output
                    // shows what was stored.
                    Console.WriteLine("SetDBAdministratorPassword: " + service.SetDBAdministratorPassword(id, input[1]) + ", stored: " + RegistryHelper.ReadSaPassword());
                    break;
            }
        }
    }
}
