/*
 * Locates the database and service config files beside the application base directory, writes a
 * default database config file when none exists, and loads the "CALVERIXSystem" db element into
 * the static dbInfo. Constructing an instance runs that sequence and, unless a "CALVERIXCenter"
 * element was found, saves the loaded settings back, which overwrites both entries and adds a
 * center entry copied from the system one. Passwords pass through EncryptUtils encoding when saved
 * and decoding when loaded, except a literal "sa". The static configFile path and dbInfo are read
 * by other classes, such as AccountManage's constructor.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Aop.Encrypt;

namespace Ufida.T.Tool.SM.DBConfig
{
    public sealed class Constants
    {
        /// <summary>
        /// Order matters: the file must exist before it is read, and the save must follow the
        /// lookup so that dbInfo holds the loaded values rather than defaults.
        /// </summary>
        public Constants()
        {
            this.EnsureConfig();
            this.LookUpConfig();

            // IsCenterNode is static and is only ever set to true, so once any instance sees a
            // center element, later instances skip the save too.
            if (!IsCenterNode)
            {
                Constants.SaveDatabaseConfig(Constants.dbInfo);
            }
        }

        /// <summary>
        /// BaseDirectory plus "./../config" points to a config folder that sits beside the
        /// application's base directory.
        /// </summary>
        public static string configFile = AppDomain.CurrentDomain.BaseDirectory + "./../config/DataBaseConfig.xml";
        public static string serviceConfigFile = AppDomain.CurrentDomain.BaseDirectory + "./../config/DBService.xml";
        /// <summary>
        /// Replaced only when LookUpConfig finds a matching element; otherwise it stays a fresh
        /// DBInfo.
        /// </summary>
        public static DBInfo dbInfo = new DBInfo();
      
        private static bool IsCenterNode = false;

        /// <summary>
        /// The value is trimmed before encoding; null or empty input gives an empty string.
        /// </summary>
        private static string GetEnCodeStr(string deCodeStr)
        {
            if (string.IsNullOrEmpty(deCodeStr)) return string.Empty;
            return EncryptUtils.EncodeBase64(deCodeStr.Trim());
        }

        private static string GetDeCodeStr(string enCodeStr)
        {
            if (string.IsNullOrEmpty(enCodeStr)) return string.Empty;
            // "sa" in any letter case comes back as lowercase "sa" without decoding, which lets
            // the plain password in the default file load.
            if (enCodeStr.ToLower() == "sa")
            {
                return "sa";
            }
            return EncryptUtils.DecodeBase64(enCodeStr.Trim());
        }

        /// <summary>
        /// Returns the text before the last backslash, or before the last slash if there is no
        /// backslash: "C:\a\b.xml" gives "C:\a", while "a\b/c" gives "a" because a backslash is
        /// preferred; no separator gives an empty string and null gives null.
        /// </summary>
        public static string getPath(string fileName)
        {
            if (fileName == null) return null;
            int endIndex = fileName.LastIndexOf("\\");
            if (-1 == endIndex)
                endIndex = fileName.LastIndexOf("/");
            if (-1 == endIndex)
                return string.Empty;
            return fileName.Substring(0, endIndex);
        }

        private void EnsureConfig()
        {
            // An existing file is never overwritten; defaults are only written when the file is
            // missing.
            if (File.Exists(configFile))
            {
                return;
            }

            //初始化DataBaseConfig文件
            using (StreamWriter w = new StreamWriter(configFile, false, Encoding.GetEncoding("GB2312")))
            {
                w.WriteLine("<?xml version=\"1.0\" encoding=\"gb2312\"?>");
                w.WriteLine("<config>");
                w.WriteLine("   <db dsname=\"CALVERIXSystem\">");
                w.WriteLine("      <type>MsSqlserver</type>");
                w.WriteLine("      <server>localhost</server>");
                w.WriteLine("      <instance>CALVERIXSystem</instance>");
                w.WriteLine("      <user>sa</user>");
                // Written in plain text, which GetDeCodeStr accepts through its "sa" special case.
                w.WriteLine("      <password>sa</password>");
                w.WriteLine("  </db>");
                w.WriteLine("</config>");
                w.Close();
            }
        }

        private void LookUpConfig()
        {
            XmlDocument xDoc = new XmlDocument();
            StringBuilder sbuilder = new StringBuilder(string.Empty);
            string line = string.Empty;
            System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
            s.Start();
            XmlNodeList nodes;
            using (StreamReader r = new StreamReader(configFile, Encoding.GetEncoding("GB2312")))
            {
                while ((line = r.ReadLine()) != null)
                {
                    // Lines are joined without line breaks, so any text value spread over several
                    // lines loses its breaks.
                    sbuilder.Append(line);
                }
            }
            xDoc.LoadXml(sbuilder.ToString());
            XmlElement root = xDoc.DocumentElement;
            nodes = root.SelectNodes("db[@dsname='CALVERIXSystem']");

            //判断是否管理节点
            if (root.SelectNodes("db[@dsname='CALVERIXCenter']").Count > 0)
            {
                IsCenterNode = true;
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                string dsname = nodes[i].Attributes["dsname"].Value;
                if ("CALVERIXSystem".Equals(dsname, StringComparison.CurrentCultureIgnoreCase))
                {
                    DBInfo info = new DBInfo();
                    info.DataSource = dsname;

                    foreach (XmlNode child in nodes[i].ChildNodes)
                    {
                        if (child.Name == "type")
                        {
                            // Unknown type names fall back to MsSqlserver in ConvertDBType.
                            info.DbType = ConvertDBType(child.InnerText.ToLower());
                            continue;
                        }
                        else if (child.Name == "server")
                        {
                            info.DbServer = child.InnerText;
                            continue;
                        }
                        else if (child.Name == "instance")
                        {
                            info.DbInstance = child.InnerText;
                            continue;
                        }
                        else if (child.Name == "user")
                        {
                            info.User = child.InnerText;
                            continue;
                        }
                        else if (child.Name == "password")
                        {
                            info.Password = Constants.GetDeCodeStr(child.InnerText);
                            continue;
                        }
                        else if (child.Name == "maxconnection")
                        {
                            // A non-numeric value makes int.Parse throw, which aborts the lookup
                            // and the constructor.
                            info.MaxConnection = int.Parse(child.InnerText);
                            continue;
                        }
                        else if (child.Name == "localmachine")
                        {
                            if (child.InnerText.Trim() == string.Empty)
                            {
                                // An empty value defaults to true; the change is made only in the
                                // in-memory document, never saved.
                                child.InnerText = "true";
                            }
                            // Convert.ToBoolean accepts only "true" or "false" in any case; other
                            // text throws.
                            info.LocalMachine = Convert.ToBoolean(child.InnerText);
                            continue;
                        }
                    }
                    dbInfo = info;
                    // Only the first matching element is used.
                    break;
                }
            }
            s.Stop();
            long span = s.ElapsedMilliseconds;
        }

        private DBType ConvertDBType(string dbType)
        {
            if (string.Compare(dbType, DBType.MsSqlserver.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            { return DBType.MsSqlserver; }
            else if (string.Compare(dbType, DBType.DB2.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            { return DBType.DB2; }
            else if (string.Compare(dbType, DBType.Oracle.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            { return DBType.Oracle; }
            else
            { return DBType.MsSqlserver; }
        }

        public static void SaveDatabaseConfig(DBInfo info)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                string dbFileContent = File.ReadAllText(configFile, Encoding.GetEncoding("GB2312"));
                xDoc.LoadXml(dbFileContent);
                XmlElement root = xDoc.DocumentElement;
                // GetElementsByTagName finds db elements at any depth, while the center check
                // below looks only at direct children of the root.
                var nodes = root.GetElementsByTagName("db");
                // Collected before anything is appended, so it reflects the file as read.
                var centerNode = root.SelectNodes("db[@dsname='CALVERIXCenter']");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string dsname = nodes[i].Attributes["dsname"].Value;
                    // The center entry gets exactly the same values as the system entry.
                    if ("CALVERIXSystem".Equals(dsname, StringComparison.CurrentCultureIgnoreCase)
                      || "CALVERIXCenter".Equals(dsname, StringComparison.CurrentCultureIgnoreCase))
                    {
                        foreach (XmlNode child in nodes[i].ChildNodes)
                        {
                            if (child.Name == "type")
                            {
                                child.InnerText = info.DbType.ToString();
                                continue;
                            }
                            else if (child.Name == "server")
                            {
                                child.InnerText = info.DbServer;
                                continue;
                            }
                            else if (child.Name == "instance")
                            {
                                child.InnerText = info.DbInstance;
                                continue;
                            }
                            else if (child.Name == "user")
                            {
                                child.InnerText = info.User;
                                continue;
                            }
                            else if (child.Name == "password")
                            {
                                // Stored through GetEnCodeStr, matching the GetDeCodeStr call on
                                // load.
                                child.InnerText = Constants.GetEnCodeStr(info.Password);
                                continue;
                            }
                            else if (child.Name == "maxconnection")
                            {
                                // Always written as 1024; info.MaxConnection is not used.
                                child.InnerText = "1024";
                                continue;
                            }
                            else if (child.Name == "localmachine")
                            {
                                child.InnerText = info.LocalMachine ? "true" : "false";
                                continue;
                            }
                        }
                    }
                }

                // A new center element copies the system settings and adds an empty
                // FailoverPartner element that the system entry does not need.
                if (centerNode.Count == 0)
                {
                    var centerEleme = xDoc.CreateElement("db");
                    centerEleme.SetAttribute("dsname", "CALVERIXCenter");


                    var typeElement = xDoc.CreateElement("type");
                    typeElement.InnerText = info.DbType.ToString();
                    centerEleme.AppendChild(typeElement);

                    var serverElement = xDoc.CreateElement("server");
                    serverElement.InnerText = info.DbServer;
                    centerEleme.AppendChild(serverElement);

                    var failoverPartnerElement = xDoc.CreateElement("FailoverPartner");
                    failoverPartnerElement.InnerText = string.Empty;
                    centerEleme.AppendChild(failoverPartnerElement);

                    var instanceElement = xDoc.CreateElement("instance");
                    instanceElement.InnerText = info.DbInstance;
                    centerEleme.AppendChild(instanceElement);

                    var userElement = xDoc.CreateElement("user");
                    userElement.InnerText = info.User;
                    centerEleme.AppendChild(userElement);

                    var passwordElement = xDoc.CreateElement("password");
                    passwordElement.InnerText = Constants.GetEnCodeStr(info.Password);
                    centerEleme.AppendChild(passwordElement);

                    var maxconnectionElement = xDoc.CreateElement("maxconnection");
                    maxconnectionElement.InnerText = "1024";
                    centerEleme.AppendChild(maxconnectionElement);

                    var localmachineElement = xDoc.CreateElement("localmachine");
                    localmachineElement.InnerText = info.LocalMachine ? "true" : "false";
                    centerEleme.AppendChild(localmachineElement);

                    root.AppendChild(centerEleme);
                }

                // Save writes with the encoding named in the document's XML declaration, which is
                // GB2312 in the default file.
                xDoc.Save(configFile);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void SetConfigLastWriteTime()
        {
            Ufida.T.SM.DBServerOperator.Util.DBSqlCmdUtil.WriteLog("配置文件最后修改时间：" + DateTime.Now.ToString());
            // Only the file's timestamp changes; its content stays as it was.
            File.SetLastWriteTime(configFile, DateTime.Now);
        }
    }
}
