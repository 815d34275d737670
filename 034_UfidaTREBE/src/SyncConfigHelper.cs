/*
 * Reads and writes a GB2312 XML file, port.config, whose VirtualDirectory element holds a port and
 * path string. SyncConfigFactory keeps one cached instance. GetInstance rebuilds it whenever the
 * file's last write time no longer matches the time recorded at load. InitConfig does the loading
 * and falls back to the web server port file when no value is found. SetPort edits the element in
 * place or builds the file through CratePort.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Ufida.T.EAP.Aop.Util;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 同步常量
    /// </summary>
    class SyncConst
    {
        /// <summary>
        /// 数据保存路径
        /// </summary>
        public readonly static string DATAPATH = "DBServer\\Data\\POSData\\";
        /// <summary>
        /// 端口保存路径
        /// </summary>
        public readonly static string CONFIGPATH = "/app/port.config";
        /// <summary>
        /// WEB端口的配置路径
        /// </summary>
        public readonly static string WEBPORTCONFIG = "../WebServer/server_port.config";
    }

    /// <summary>
    /// 端口配置信息
    /// </summary>
    public class SyncConfig
    {
        /// <summary>
        /// Holds the VirtualDirectory text or the fallback built from the web port file; stays null
        /// when both reads fail.
        /// </summary>
        private string _port;
        /// <summary>
        /// Write time of port.config at load, compared by GetInstance to detect changes.
        /// </summary>
        private DateTime _lastModifyedTime;

        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public DateTime LastModifyedTime
        {
            get { return _lastModifyedTime; }
            set { _lastModifyedTime = value; }
        }
    }

    /// <summary>
    /// 端口
    /// </summary>
    public class SyncConfigFactory
    {
        SyncConfig config;
        /// <summary>
        /// Both paths are resolved once, when the class is first used.
        /// </summary>
        private readonly static String CONFIGPATH = Constants.getAbsolutePath(SyncConst.CONFIGPATH);
        private readonly static String WEBPORTCONFIG = Constants.getAbsolutePath(SyncConst.WEBPORTCONFIG);//读取端口的路径
        /// <summary>
        /// Replaced rather than updated when the file changes.
        /// </summary>
        private static SyncConfigFactory _SyncConfig;

        public SyncConfig Config
        {
            get { return config; }
        }

        /// <summary>
        /// Private, so instances come only from GetInstance; the constructor does all the reading.
        /// </summary>
        private SyncConfigFactory()
        {
            InitConfig();
        }

        /// <summary>
        /// 单例方法
        /// </summary>
        /// <returns></returns>
        public static SyncConfigFactory GetInstance()
        {
            // Rebuilds when nothing is cached or the stored write time differs from the file's
            // current one, so an outside edit is picked up on the next call. For a missing file,
            // File.GetLastWriteTime returns a fixed placeholder time instead of throwing.
            if (_SyncConfig == null || _SyncConfig.config.LastModifyedTime.CompareTo(File.GetLastWriteTime(CONFIGPATH)) != 0)
                _SyncConfig = new SyncConfigFactory();

            return _SyncConfig;
        }

        /// <summary>
        /// Writes virtualDirectory into the VirtualDirectory element of port.config, creating the
        /// file first when it is missing or empty. Any exception is passed on to the caller.
        /// </summary>
        public void SetPort(string virtualDirectory)
        {
            try
            {
                string path = CONFIGPATH;
                // The fresh SyncConfig gets only a write time, so Port on this instance is null
                // after SetPort.
                config = new SyncConfig();

                if (File.Exists(path))
                {
                    XmlDocument xd = new XmlDocument();
                    // Recorded before the save below, so the saved file normally shows a different
                    // time and the next GetInstance reloads.
                    config.LastModifyedTime = File.GetLastWriteTime(path);
                    StringBuilder sb = new StringBuilder("");
                    using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("GB2312")))
                    {
                        string str;
                        // Lines are joined without separators, so line breaks are dropped before
                        // parsing.
                        while ((str = sr.ReadLine()) != null)
                        {
                            sb.Append(str);
                        }
                    }

                    // An empty file is handled like a missing one and rebuilt.
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        CratePort(path, config, virtualDirectory);
                    }
                    else
                    {
                        xd.LoadXml(sb.ToString());
                        // Only the first VirtualDirectory element is updated; if none exists,
                        // Item(0) returns null and the exception is passed on below.
                        xd.DocumentElement.GetElementsByTagName("VirtualDirectory").Item(0).InnerText = virtualDirectory;
                        xd.Save(path);
                    }
                }
                else
                {
                    CratePort(path, config, virtualDirectory);
                }
            }
            catch (Exception ex)
            {
                string a = ex.Message;
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Writes a skeleton with an empty VirtualDirectory element, reads it back and fills in the
        /// value, saving twice.
        /// </summary>
        private void CratePort(string path, SyncConfig _config, string virtualDirectory)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The gb2312 declaration makes XmlDocument.Save write in that encoding, matching the
            // GB2312 readers.
            XmlNode xmHead = xmlDoc.CreateXmlDeclaration("1.0", "gb2312", null);
            xmlDoc.AppendChild(xmHead);

            XmlElement xmlRoot = xmlDoc.CreateElement("Root");
            xmlDoc.AppendChild(xmlRoot);

            XmlComment xmlComment = xmlDoc.CreateComment("端口号+虚拟路径（零售自动出库用）");
            xmlRoot.AppendChild(xmlComment);

            XmlElement xmlNodeHttp = xmlDoc.CreateElement("VirtualDirectory");
            xmlRoot.AppendChild(xmlNodeHttp);

            xmlDoc.Save(path);
            // Taken after the first save only; the second save below writes the file again.
            _config.LastModifyedTime = File.GetLastWriteTime(path);

            StringBuilder sb = new StringBuilder("");
            using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("GB2312")))
            {
                string str;
                while ((str = sr.ReadLine()) != null)
                {
                    sb.Append(str);
                }
            }

            xmlDoc.LoadXml(sb.ToString());
            xmlDoc.DocumentElement.GetElementsByTagName("VirtualDirectory").Item(0).InnerText = virtualDirectory;
            xmlDoc.Save(path);

        }

        private void InitConfig()
        {
            try
            {
                string path = CONFIGPATH;
                config = new SyncConfig();
                XmlDocument xd = new XmlDocument();

                // If the file is missing, the reader below throws and the catch leaves Port null.
                config.LastModifyedTime = File.GetLastWriteTime(path);

                StringBuilder sb = new StringBuilder("");
                using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("GB2312")))
                {
                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        sb.Append(str);
                    }
                }

                xd.LoadXml(sb.ToString());
                XmlElement root = xd.DocumentElement;
                // Only the first VirtualDirectory element is read; without one, Item(0) is null
                // and the catch leaves Port null.
                config.Port = root.GetElementsByTagName("VirtualDirectory").Item(0).InnerText;

            }
            catch (Exception ex)
            {
                // Failures are swallowed so the fallback below still runs.
                string a = ex.Message;

            }

            try
            {
                // Runs for a null or empty value, including an empty element.
                if (string.IsNullOrEmpty(config.Port))
                {
                    using (StreamReader sr = new StreamReader(WEBPORTCONFIG, Encoding.GetEncoding("GB2312")))
                    {
                        string str;
                        while ((str = sr.ReadLine()) != null)
                        {
                            // Each line overwrites the last, so only the final line counts; a
                            // final line of 8080 gives ":8080/tplus/".
                            config.Port = ":" + str.ToString() + "/tplus/";
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Failures here are swallowed too, leaving Port null or empty.
                string a = ex.Message;
            }


        }
    }
}
