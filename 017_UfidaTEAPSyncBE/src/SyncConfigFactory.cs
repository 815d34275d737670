/*
 * Builds and caches a single SyncConfig from the XML file chosen for the current user's client
 * type. GetInstance resolves that file through the BusiTyp mapping on every call. It replaces the
 * cached factory when the file's write time differs from the one recorded at load. Loading reads
 * the top-level settings, then each referenced table file, registering query and update processor
 * classes with their factories and appending one SyncTableInfo per table. GetConfigName uses the
 * same client-type mapping to return a name instead of a path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Ufida.T.EAP.DataStruct.Context;
using System.IO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Sync.DTO;
using Ufida.T.EAP.Logging;
using System.Xml.Serialization;
using Ufida.T.EAP.Aop.Util;
namespace Ufida.T.EAP.Sync.BE
{
    public class SyncConfigFactory
    {
        public SyncConfig Config
        {
            get
            {
                return config;
            }
        }
        private SyncConfig config;
        private static ILog log = LogManager.GetLogger(typeof(SyncConfigFactory));
        private static SyncConfigFactory _SyncConfig;
        /// <summary>
        /// Construction loads the config immediately, so a broken file surfaces as a
        /// PlatformException from GetInstance.
        /// </summary>
        private SyncConfigFactory()
        {
            InitConfig();
        }
        /// <summary>
        /// 获取syncconfig.xml文件对应的对象，如果文件发生更改将重新加载
        /// </summary>
        /// <returns></returns>
        public static SyncConfigFactory GetInstance()
        {
            string fileName = GetBapConfigPath();
            // Write times are compared for exact equality, so any change, including an older
            // timestamp, triggers a full reload.
            if (_SyncConfig == null || _SyncConfig.config.LastModifyedTime.CompareTo(File.GetLastWriteTime(fileName)) != 0)
            {
                _SyncConfig = new SyncConfigFactory();
            }
            return _SyncConfig;
        }
        private void InitConfig()
        {
            try
            {
                string fileName = GetBapConfigPath();
                this.config = new SyncConfig();
                XmlDocument doc = new XmlDocument();
                this.config.LastModifyedTime = File.GetLastWriteTime(fileName);
                System.Text.StringBuilder sbXml = new System.Text.StringBuilder(string.Empty);
                // The file is decoded as GB2312, and its lines are joined without separators
                // before parsing, so line breaks are not kept in the parsed text.
                using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    string lineinfo;
                    while ((lineinfo = reader.ReadLine()) != null)
                    {
                        sbXml.Append(lineinfo);
                    }
                }
                doc.LoadXml(sbXml.ToString());
                XmlElement root = doc.DocumentElement;
                // Each setting is taken from the first element with that tag anywhere under the
                // root; a missing element throws and ends in the PlatformException below.
                this.config.CheckReceivedDB = root.GetElementsByTagName("checkReceivedDB").Item(0).InnerText;
                this.config.DBFileCreateTime = root.GetElementsByTagName("DBFileCreateTime").Item(0).InnerText;
                this.config.SyncPeriodBaseInfo = root.GetElementsByTagName("SyncPeriodBaseInfo").Item(0).InnerText;
                this.config.SyncPeriodBusiInfo = root.GetElementsByTagName("SyncPeriodBusiInfo").Item(0).InnerText;
                // MaxDBSize must parse as an integer, or loading fails.
                this.config.MaxDBSize = int.Parse(root.GetElementsByTagName("MaxDBSize").Item(0).InnerText);
                string configpath = string.Empty;
                XmlNodeList config = root.GetElementsByTagName("Config").Item(0).ChildNodes;
                // Tables is only created when the Config element has children; otherwise it stays
                // null.
                if (config != null && config.Count > 0)
                {
                    this.config.Tables = new List<SyncTableInfo>();
                    foreach (XmlNode node in config)
                    {
                        if (node.Attributes["filePath"] != null)
                        {
                            // Table file paths are relative to config/SyncConfig under Appserver;
                            // entries whose file does not exist are skipped without an error.
                            configpath = Constants.getAbsolutePath("../Appserver/") + "config/SyncConfig/" + node.Attributes["filePath"].Value;
                            if (File.Exists(configpath))
                            {
                                LoadTable(configpath);
                            }
                        }
                    }
                }               
            }
            catch (Exception ex)
            {
                log.Error("初始化配置：" + ex.Message + "\r\n" + ex.StackTrace);
                // Every loading error is logged with its stack trace and replaced by a
                // PlatformException with code Sync_0010; the original exception is not kept as the
                // inner exception.
                throw new PlatformException("上下文环境或者配置发生错误", "Sync_0010", new Exception("上下文环境或者配置发生错误"));
            }
        }

        private void LoadTable(string configFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configFile);
            XmlElement root = doc.DocumentElement;

            string queryClassName = string.Empty;
            string loadFrom = string.Empty;
            string updateClass = string.Empty;
            // Processes the children of the first tables element. Each child yields one
            // SyncTableInfo appended to config.Tables, so tables from several files accumulate in
            // file order and duplicates are kept.
            XmlNodeList nodelist = root.GetElementsByTagName("tables").Item(0).ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                try
                {
                    queryClassName = string.Empty;
                    loadFrom = string.Empty;
                    updateClass = string.Empty;
                    if (nodelist[i].Attributes["QueryClassName"] != null)
                    {
                        queryClassName = nodelist[i].Attributes["QueryClassName"].Value;
                    }
                    if (nodelist[i].Attributes["LoadFrom"] != null)
                    {
                        loadFrom = nodelist[i].Attributes["LoadFrom"].Value;
                    }
                    if (nodelist[i].Attributes["UpdateClassName"] != null)
                    {
                        updateClass = nodelist[i].Attributes["UpdateClassName"].Value;
                    }
                    // A processor is registered only when both its class name and LoadFrom are
                    // present; a registration failure is logged, and the table is still added
                    // below.
                    if (queryClassName.Length > 0 && loadFrom.Length > 0)
                    {
                        TableQueryFactory.AddQueryProcessor(queryClassName, loadFrom);
                    }
                    if (updateClass.Length > 0 && loadFrom.Length > 0)
                    {
                        BusiProcessorFactory.AddUpdateProcessor(updateClass, loadFrom);
                    }                    
                }
                catch (Exception exp)
                {
                    log.Error(exp.Message);
                }
				SyncTableInfo info = new SyncTableInfo();
                foreach (XmlNode cnode in nodelist[i].ChildNodes)
                {
                    // Child element names are matched case-insensitively. Any other element's text
                    // becomes the sync type, so when several such elements exist, the last one
                    // wins.
                    if (string.Compare(cnode.Name, "name", true) == 0)
                    {
                        info.Name = cnode.InnerText;
                    }
                    else if (string.Compare(cnode.Name, "fields", true) == 0)
                    {
                        info.Fields = cnode.InnerText;
                    }
                    else if (string.Compare(cnode.Name, "where", true) == 0)
                    {
                        info.Where = cnode.InnerText;
                    }
                    else if (string.Compare(cnode.Name, "sql", true) == 0)
                    {
                        info.SQL = cnode.InnerText;
                    }
                    else if (cnode.NodeType == XmlNodeType.Element)
                    {
                        info.Synctype = cnode.InnerText;
                    }
                }               
                config.Tables.Add(info);
            }
        }

        private static string GetBapConfigPath()
        {
            // Reads the BusiTyp mapping from the file at SyncConst.CONFIGPATH under Appserver and
            // takes the filePath of the first child whose clientType matches the current one,
            // ignoring case. With no match, FilePath stays empty and the Appserver directory path
            // itself is returned.
            string filedes = Constants.getAbsolutePath(@"../Appserver") + SyncConst.CONFIGPATH;
            string FilePath = string.Empty;
            try
            {
                string clientType = GetClientType();
                XmlDocument doc = new XmlDocument();
                doc.Load(filedes);
                XmlNode BsType = doc.DocumentElement.SelectSingleNode("BusiTyp");
                if (BsType != null)
                {
                    foreach (XmlNode xn in BsType.ChildNodes)
                    {
                        if (xn.Attributes["clientType"] != null)
                        {
                            if (string.Compare(clientType, xn.Attributes["clientType"].Value.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                FilePath = xn.Attributes["filePath"].Value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Constants.getAbsolutePath(@"../Appserver/") + FilePath;
        }
        public static string GetClientType()
        {
            // Maps a client type starting with "-" to "0" and returns null or empty unchanged; for
            // example, "-1" gives "0" and "2" gives "2".
            Func<string,string> getClientType = delegate(string key) {
                if (string.IsNullOrEmpty(key)) {
                    return key;
                }
                else if (key.StartsWith("-"))
                {
                    return "0";
                }
                else
                    return key;
            };
            // With no current user, the client type is "0".
            var User = TPContext.Current.User;
            if (User != null)
            {
                return getClientType(User.ClientType).ToString();
            }
            else
               return "0";
        }
        public static string GetConfigName()
        {
            // Same lookup as GetBapConfigPath, but returns the matching entry's name attribute, or
            // an empty string when nothing matches; errors are wrapped in a PlatformException
            // rather than rethrown.
            string filedes = Constants.getAbsolutePath(@"../Appserver") + SyncConst.CONFIGPATH;
            string FilePath = string.Empty;
            try
            {
                string clientType = GetClientType();
                XmlDocument doc = new XmlDocument();
                doc.Load(filedes);
                XmlNode BsType = doc.DocumentElement.SelectSingleNode("BusiTyp");
                if (BsType != null)
                {
                    foreach (XmlNode xn in BsType.ChildNodes)
                    {
                        if (xn.Attributes["clientType"] != null)
                        {
                            if (string.Compare(clientType, xn.Attributes["clientType"].Value.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                FilePath = xn.Attributes["name"].Value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("初始化配置：" + ex.Message + "\r\n" + ex.StackTrace);
                throw new PlatformException("上下文环境或者配置发生错误", "Sync_0010", new Exception("上下文环境或者配置发生错误"));
            }
            return FilePath;
        }
    }
}
