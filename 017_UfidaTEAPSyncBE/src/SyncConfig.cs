/*
 * Holds the settings and table list read from the sync configuration and offers filtered views of
 * the tables by sync type. It also provides a cached product version read from the installation's
 * CompileInfo.xml. SyncConfigFactory fills the instance and stamps LastModifyedTime so it can tell
 * when the file has changed.
 */
using Ufida.T.EAP.Sync.DTO;
using System;
using System.Collections.Generic;
using System.Xml;
using Ufida.T.EAP.Aop.Util;
using System.IO;
namespace Ufida.T.EAP.Sync.BE
{
	public class SyncConfig
	{
		private string _syncPeriodBaseInfo;
		private string _syncPeriodBusiInfo;
		private string _DBFileCreateTime;
        private string _checkReceivedDB;
		private int _maxDBSize;
		private List<SyncTableInfo> _tables;
		private Dictionary<string, string> _syncParam;
		private DateTime _lastModifyedTime;
		public string SyncPeriodBaseInfo
		{
			get
			{
				return _syncPeriodBaseInfo;
			}
			set
			{
				_syncPeriodBaseInfo = value;
			}
		}
		public string SyncPeriodBusiInfo
		{
			get
			{
				return _syncPeriodBusiInfo;
			}
			set
			{
				_syncPeriodBusiInfo = value;
			}
		}
		public string DBFileCreateTime
		{
			get
			{
				return _DBFileCreateTime;
			}
			set
			{
				_DBFileCreateTime = value;
			}
		}
		public string CheckReceivedDB
		{
            get
            {
                return _checkReceivedDB;
            }
            set
            {
                _checkReceivedDB = value;
            }
		}
		public int MaxDBSize
		{
			get
			{
				return _maxDBSize;
			}
			set
			{
				_maxDBSize = value;
			}
		}
		public List<SyncTableInfo> Tables
		{
			get
			{
				return _tables;
			}
			set
			{
				_tables = value;
			}
		}
		public Dictionary<string, string> SyncParam
		{
			get
			{
				return _syncParam;
			}
			set
			{
				_syncParam = value;
			}
		}
		/// <summary>
		/// Tables must be set before any of these filters run. Init, open and period tables are all
		/// included here, so a period table also appears in both the init and the period lists.
		/// </summary>
		public List<SyncTableInfo> GetSyncForInitTables()
		{
			return Tables.FindAll(delegate(SyncTableInfo info)
			{
				return info.Synctype == SyncConst.SYNCTYPE_INIT || info.Synctype == SyncConst.SYNCTYPE_OPEN || info.Synctype == SyncConst.SYNCTYPE_PERIOD;
			});
		}
		public List<SyncTableInfo> GetSyncForOPENTables()
		{
			// Open-time sync covers both the open and open-only types.
			return Tables.FindAll((SyncTableInfo info) => info.Synctype == SyncConst.SYNCTYPE_OPEN || info.Synctype == SyncConst.SYNCTYPE_OPENONLY);
		}
		public List<SyncTableInfo> GetSyncForPeriodTables()
		{
			return Tables.FindAll(delegate(SyncTableInfo info)
			{
				return info.Synctype == SyncConst.SYNCTYPE_PERIOD;
			});
		}
		public List<SyncTableInfo> GetSyncForRealTimeTables()
		{
			return Tables.FindAll(delegate(SyncTableInfo info)
			{
				return info.Synctype == SyncConst.SYNCTYPE_TEMPLATE;
			});
		}
        public List<SyncTableInfo> GetSyncForStockTables()
        {
            return Tables.FindAll(delegate(SyncTableInfo info)
            {
                return info.Synctype == SyncConst.SYNCTYPE_STOCK;
            });
        }
		/// <summary>
		/// Set to the config file's last write time at load; SyncConfigFactory.GetInstance compares
		/// it with the file to decide whether to reload.
		/// </summary>
		public DateTime LastModifyedTime
		{
			get
			{
				return _lastModifyedTime;
			}
			set
			{
				_lastModifyedTime = value;
			}
		}
        private static string _versionNo = string.Empty;
        private static string _setupPath = string.Empty;
        /// <summary>
        /// Computed once: the directory that contains the absolute Appserver path, with its last
        /// nine characters removed; later calls reuse the cached value.
        /// </summary>
        private static string SetupPath
        {
            get
            {
                if (string.IsNullOrEmpty(_setupPath))
                {
                    string appServerPath = Constants.getAbsolutePath(@"/Appserver");
                    _setupPath = Path.GetDirectoryName(appServerPath);
                    _setupPath = _setupPath.Substring(0, _setupPath.Length - 9);
                }
                return _setupPath;
            }
        }
        public static string CurrProductVersion()
        {
            // The version is read from VersionInfo/Version/ProductPatchVersion on the first call
            // and cached in a static field, so a changed file is not re-read; an empty value
            // causes another read on the next call.
            if (string.IsNullOrEmpty(_versionNo))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(SetupPath, "CompileInfo.xml"));
               
                    _versionNo = doc.SelectSingleNode("VersionInfo/Version/ProductPatchVersion").InnerText;
                   
               
            }
            return _versionNo;
        }
	}
}
