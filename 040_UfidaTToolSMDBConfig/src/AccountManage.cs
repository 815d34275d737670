/*
 * Reads a map from product version to registry uninstall key name out of the shared database
 * config file, and uses it to decide whether each version's account sets count as uninstalled,
 * caching every answer per instance. All database work targets the eap_account table through a
 * session on the "CALVERIXSystem" data source, and each method opens, commits or rolls back, and
 * closes its own session. When an account from another product version shares its number with
 * other rows, it gets the lowest free positive number, both in memory and in the table. AccInfo
 * carries each listed account's version number, name and data source name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using Ufida.T.EAP.Dal;

namespace Ufida.T.Tool.SM.DBConfig
{
    public class AccountManage
    {
        #region 账套卸载检测
        /// <summary>
        /// Cache for CheckIsUninstall: key is the version string, value is true when that version
        /// counts as uninstalled; Contains is checked before each Add, so a version is added at
        /// most once.
        /// </summary>
        private Hashtable Uninstalls = new Hashtable();
        #endregion

        /// <summary>
        /// Version string to trimmed uninstall key name; stays empty when the config file is
        /// missing.
        /// </summary>
        private Hashtable VersionCode = new Hashtable();

        /// <summary>
        /// 各产品版本的卸载键（注册表 Uninstall 下的键名），取自配置文件的 &lt;uninstall version="版本号"&gt;键名&lt;/uninstall&gt;
        /// </summary>
        public AccountManage()
        {
            // With no config file VersionCode stays empty, so CheckIsUninstall reports every
            // version as uninstalled.
            if (!File.Exists(Constants.configFile))
            {
                return;
            }
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(File.ReadAllText(Constants.configFile, Encoding.GetEncoding("GB2312")));
            foreach (XmlElement node in xDoc.DocumentElement.SelectNodes("uninstall"))
            {
                // Indexer assignment instead of Add, so when a version appears twice the later
                // element wins and nothing throws.
                VersionCode[node.GetAttribute("version")] = node.InnerText.Trim();
            }
        }

        #region 账套重取账套号

        /// <summary>
        /// 取得所有账套
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllAccount()
        {
            DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            String sql = @"select * from eap_account ORDER BY cAcc_Num";
            try
            {
                // Even this single read runs inside a transaction; any failure rolls back and
                // rethrows, and finally always closes the session.
                session.beginTransaction();
                var dt = session.findTable(sql).DataTable;
                session.commit();
                return dt;
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }

        private static string QuoteSql(string value)
        {
            // Doubles single quotes so the value can sit inside a single-quoted SQL literal, e.g.
            // a'b becomes a''b; null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 设置账套的卸载状态
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="isUninstall"></param>
        private void SetIsUninstall(string dsName, Boolean isUninstall)
        {
            DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            // The flag is written as 1 or 0, and every row with that dsName is updated.
            String sql = @"UPDATE eap_account set IsUninstall=" + (isUninstall ? 1 : 0) + " where dsName = '" + QuoteSql(dsName) + "'";
            try
            {
                session.beginTransaction();
                session.executeNonQuery(sql);
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// 检查账套是否卸载
        /// </summary>
        /// <param name="version">账套版本号</param>
        /// <returns></returns>
        public Boolean CheckIsUninstall(string version)
        {
            if (Uninstalls.Contains(version))
            {
                // A cached answer returns without touching the registry again.
                return Convert.ToBoolean(Uninstalls[version]);
            }

            // The Hashtable indexer yields null for an unknown version, which sends it to the else
            // branch.
            var ver = VersionCode[version];
            if (ver != null)
            {
                try
                {
                    string subKeyName = ver.ToString();
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                    RegistryKey regMicrosoft = regKey.OpenSubKey("Microsoft");
                    // When SOFTWARE\Wow6432Node exists, its Microsoft branch replaces the native
                    // one, so on such machines only the 32-bit view's Uninstall key is searched.
                    RegistryKey regWow6432Node = regKey.OpenSubKey("Wow6432Node");
                    if (regWow6432Node != null)
                    {
                        regMicrosoft = regWow6432Node.OpenSubKey("Microsoft");
                    }
                    RegistryKey win = regMicrosoft.OpenSubKey("Windows");
                    // OpenSubKey returns null for a missing key, so a missing intermediate key
                    // throws a NullReferenceException here and ends up in the catch.
                    RegistryKey reg = win.OpenSubKey("CurrentVersion").OpenSubKey("Uninstall").OpenSubKey(subKeyName);
                    // The uninstall key still exists, so the product counts as installed and false
                    // is cached.
                    if (reg != null)
                    {
                        Uninstalls.Add(version, false);
                        return false;
                    }
                    Uninstalls.Add(version, true);
                    return true;
                }
                catch
                {
                    // Errors return false without caching, so the next call for this version reads
                    // the registry again.
                    return false;
                }
            }
            else
            {
                // A version with no configured key is cached as uninstalled.
                Uninstalls.Add(version, true);
                return true;
            }
        }

        private void AccountNumChange(DataRow dr, DataTable dt)
        {
            // Matches every row with the same account number, dr included when it belongs to dt,
            // so more than one match means a duplicate.
            var ret = dt.Select("cacc_num = '" + dr["cacc_num"] + "'");
            // Accounts of the current product version keep their numbers; only other versions are
            // renumbered.
            if (dr["Version"].ToString() != RegisterInfo.registerArg.ProductVersion)
            {
                if (ret.Length > 1)
                {
                    string newaccnum = BuildAccountNum(dt);
                    string dsname = dr["dsName"].ToString();
                    // The row changes in memory before the database, so a later BuildAccountNum on
                    // the same table skips the new number.
                    dr["cacc_num"] = newaccnum;

                    ChangeAccountNumDB(newaccnum, dsname);
                }
            }
        }

        private string BuildAccountNum(DataTable dtAccount)
        {
            // Counts up from 1 past every number in use, e.g. 1, 2 and 4 give 3, returned as
            // "003"; an empty table gives "001"; PadLeft only pads, so 1000 stays four digits.
            int accountnum = 1;

            if (dtAccount.Rows.Count > 0)
            {
                IList<int> lstAccountnums = new List<int>();
                foreach (DataRow dtrow in dtAccount.Rows)
                {
                    // A null or non-numeric cacc_num throws here.
                    lstAccountnums.Add(Convert.ToInt32(dtrow["cacc_num"]));
                }
                while (lstAccountnums.Contains(accountnum))
                {
                    ++accountnum;
                }
            }

            return accountnum.ToString().PadLeft(3, '0');
        }

        /// <summary>
        /// 修改表中账套号
        /// </summary>
        /// <param name="accNum"></param>
        /// <param name="dsName"></param>
        private void ChangeAccountNumDB(string accNum, string dsName)
        {
            // Parsing drops the padding, so "003" is written as the bare number 3; values above
            // 32767 throw OverflowException.
            accNum = Convert.ToInt16(accNum).ToString();
            DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            String sql = @"Update eap_account set cacc_num = " + accNum + @" where dsName = '" + QuoteSql(dsName) + @"'";
            try
            {
                session.beginTransaction();
                session.executeNonQuery(sql);
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }
        #endregion

        /// <summary>
        /// 根据账套类型 取得账套列表
        /// </summary>
        /// <param name="version">账套类型</param>
        /// <returns></returns>
        public IList<AccInfo> GetAccounts(string version)
        {
            IList<AccInfo> lst = new List<AccInfo>();

            DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            String sql = @"select * from eap_account where Version='" + QuoteSql(version) + @"'  ORDER BY cAcc_Num";
            try
            {
                session.beginTransaction();
                var dt = session.findTable(sql).DataTable;
                session.commit();
                // A null table yields an empty list rather than an error.
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The constructor takes version number, name, then data source name, which
                        // differs from the field order.
                        lst.Add(new AccInfo(row["VersionNo"].ToString(), row["cAcc_Name"].ToString(), row["DsName"].ToString()));
                    }
                }
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }

            return lst;
        }

        /// <summary>
        /// 根据账套类型 取得账套列表
        /// </summary>
        /// <param name="version">账套类型</param>
        /// <returns></returns>
        public IList<AccInfo> GetAccounts(string version, string productVersionNo)
        {
            IList<AccInfo> lst = new List<AccInfo>();
            DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            // Same query as the one-argument overload, plus a versionNo less-than filter; both
            // values pass through QuoteSql.
            String sql = @"select * from eap_account where Version='" + QuoteSql(version) + @"' and versionNo<'" + QuoteSql(productVersionNo) + @"' ORDER BY cAcc_Num";
            try
            {
                session.beginTransaction();
                var dt = session.findTable(sql).DataTable;
                session.commit();
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        lst.Add(new AccInfo(row["VersionNo"].ToString(), row["cAcc_Name"].ToString(), row["DsName"].ToString()));
                    }
                }
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }

            return lst;
        }
    }

    public class AccInfo
    {
        public string VersionNo;
        public string DsName;
        public string AccountName;

        public AccInfo(string vNo, string accountName, string dsName)
        {
            VersionNo = vNo;
            DsName = dsName;
            AccountName = accountName;
        }
    }
}
