/*
 * Builds a client environment package on demand and streams it back as a one-time download, and
 * also forwards cache maintenance commands from the query string to a cache service. On page load
 * the static template folder and ini paths are set. CreateZipFile then takes a named lock from the
 * granule lock service and writes a local ini describing the server address, port, login page,
 * build and third-party components. It zips that ini with a checker executable into a uniquely
 * named archive under the template folder, deletes the ini and returns the archive path. DownFile
 * sends such an archive only if its path resolves inside the template folder, then deletes it.
 */
namespace Ufida.T.SM.UIP.SysManage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Xml;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Interface;
    using Ufida.T.EAP.UFWeb.UI;
    using Ufida.T.SM.Interface;
    using Ufida.T.SM.Interface.RunManage;
    using Ufida.T.SM.UIP.Base;
    using Zip.Utility;

    public class ClientToolControler : BasePage
    {
        /// <summary>
        /// Makes the IsLocked check and the AddLock call one step within this process, so two
        /// threads cannot both see the key free and both add it.
        /// </summary>
        private static readonly object zipSync = new object();

        /// <summary>
        /// These static paths are shared by every request and reset on each page load, so
        /// CreateZipFile and DownFile rely on OnLoad having run and are empty before the first
        /// load.
        /// </summary>
        private static string fileRoot = string.Empty;
        private static string iniFile = string.Empty;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // For a site root of C:\site this gives C:\site\Templates and
            // C:\site\Templates\local.ini.
            fileRoot = Request.MapPath("~") + "\\Templates";
            iniFile = fileRoot + "\\local.ini";
        }

        /// <summary>
        /// 客户端工具文件下载
        /// </summary>
        /// <param name="fileName"></param>
        public void DownFile(string fileName)
        {
            // The containment check comes before the existence check, so paths outside the
            // template folder are never touched.
            if (fileName != null && IsUnderFileRoot(fileName) && System.IO.File.Exists(fileName))
            {
                // The browser sees a shorter name: the directory is stripped, and if an underscore
                // follows the first character, only the text after the last underscore is kept.
                // For example, Templates\<guid>_checkenvclient.zip is offered as
                // checkenvclient.zip.
                string fname = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                if(fname.LastIndexOf("_") > 0)
                {
                    fname = fileName.Substring(fileName.LastIndexOf("_") + 1);
                }
                // Passing true to WriteFile reads the file into memory, which lets it be deleted
                // straight after while the buffered response is still sent.
                Response.Buffer = true;
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment;filename=" + Server.UrlPathEncode(fname));
                Response.WriteFile(fileName, true);

                //文件下载完成之后，将文件删除掉
                File.Delete(fileName);
                // Ends the request here so the page's own markup is not appended to the binary
                // download.
                System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
        }

        /// <summary>
        /// Falls back to computing the root when OnLoad has not set it. GetFullPath resolves ".."
        /// segments before comparing. Any exception, such as from illegal path characters, yields
        /// false.
        /// </summary>
        private bool IsUnderFileRoot(string path)
        {
            try
            {
                string root = string.IsNullOrEmpty(fileRoot) ? Request.MapPath("~") + "\\Templates" : fileRoot;
                // The trailing separator keeps a sibling such as Templates2 from matching the
                // Templates prefix.
                string fullRoot = Path.GetFullPath(root).TrimEnd('\\') + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 生成客户端安装包
        /// </summary>
        /// <param name="zipFile"></param>
        /// <returns></returns>
        public bool CreateZipFile(ref string zipFile)
        {
            ArrayList list = new ArrayList();
            string folderToZIP = fileRoot;
            // The 32-digit GUID keeps concurrent packages apart, and the text after its underscore
            // becomes the download name in DownFile.
            string fileZipped = fileRoot + "\\" + Guid.NewGuid().ToString("N") + "_checkenvclient.zip";
            
            string checkClientFile = Request.MapPath("~") + "\\components\\checkenvclient.exe";

            list.Add(iniFile);
            list.Add(checkClientFile);

            // All requests share the single local.ini file, so the write, zip and delete steps are
            // serialized under the fixed key. Without this, one request could zip or delete
            // another request's ini.
            var lck = ServiceFactory.getService<IGranuleLockService>();
            bool isLock = true;
            while (isLock)
            {
                object key = "ClientEnveriment";
                string context = null;
                lock (zipSync)
                {
                    // When the key is held, the thread sleeps and polls again every 10 ms. The
                    // continue leaves the lock block, which releases the monitor for other
                    // threads.
                    if (lck.IsLocked(key, out context))
                    {
                        System.Threading.Thread.Sleep(10);//10ms轮询一次
                        continue;
                    }
                    isLock = false;
                    // The context returned by IsLocked is handed back when the lock is added.
                    lck.AddLock(key, context);
                }
                try
                {
                    // Any exception here, including the missing-referrer check, returns false;
                    // zipFile is then left unchanged.
                    CeateIniFile();
                    ZIPPER zipper = new ZIPPER
                    {
                        FolderToZIP = folderToZIP,
                        FileNamesToZIP = list,
                        FileNameZipped = fileZipped
                    };
                    try
                    {
                        zipper.ZipFiles();
                    }
                    finally
                    {
                        // Dispose runs in finally so the zipper is released even when zipping
                        // throws.
                        zipper.Dispose();
                    }
                    // The ini is removed so the next package is rebuilt from the next caller's
                    // referrer.
                    File.Delete(iniFile);
                    zipFile = fileZipped;
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
                finally
                {
                    // The lock is released on success and on failure alike, so waiting requests
                    // can proceed.
                    lck.ReleaseLock(key);
                }
            }
            return true;
        }

        /// <summary>
        /// 根据UWS访问地址生成IP,端口，默认首页
        /// </summary>
        private void CeateIniFile()
        {
            // A referrer is required because the server host is taken from it.
            if (HttpContext.Current == null || HttpContext.Current.Request == null || HttpContext.Current.Request.UrlReferrer == null)
            {
                throw new Exception("请求不正确");
            }

            string ip = HttpContext.Current.Request.UrlReferrer.Host;
            // The port comes from the current request URL, but an https referrer forces 443.
            string port = HttpContext.Current.Request.Url.Port.ToString();
            if (HttpContext.Current.Request.UrlReferrer.AbsoluteUri.StartsWith("https"))
            {
                port = "443";
            }

            string pageUrl = HttpContext.Current.Request.Url.AbsolutePath;
            string content = "[para]\r\n";
            content += "server_addr=" + ip + "\r\n";
            content += "server_port=" + port + "\r\n";
            IBuildInfo buildInfoService = ServiceFactory.getService<IBuildInfo>();
            string tplusVersion = buildInfoService.GetPatchBuildInfo().PatchVersion;
            string tplusEdition = System.Convert.ToString(buildInfoService.GetProductBuildInfo().VersionType).ToLower();
            // When the lowercased edition starts with the five-character prefix checked here, that
            // prefix is dropped.
            if (tplusEdition.IndexOf("tplus") != -1 && tplusEdition.IndexOf("tplus") == 0)
            {
                tplusEdition = tplusEdition.Substring(5);
            }

            string tplusSpecial = buildInfoService.GetProductBuildInfo().SpecialEdition.ToString().ToLower();
            string server_website = string.Empty;
            int position = 0;
            // Keeps only the first two URL segments. For example,
            // /site/SysManage/ClientToolControler.aspx gives "/" + "site/", so the page becomes
            // /site/view/login.html.
            foreach (string segment in HttpContext.Current.Request.Url.Segments)
            {
                server_website += segment;
                if (position == 1)
                {
                    break;
                }
                position++;
            }
            server_website += "view/login.html";
            pageUrl = server_website;

            content += "server_website=" + pageUrl + "\r\n";
            content += "version=" + tplusVersion + "\r\n";
            content += "edition=" + tplusEdition + "\r\n";
            content += "special=" +tplusSpecial + "\r\n";

            // Component entries are numbered 001 to 015, and each thirdpartyNNN has a matching
            // isregisterNNN flag.
            content += "[thirdparty]\r\n";
            content += "#列表打印控件,11.60后去掉了\r\n";
            content += "thirdparty001=TPrintControl.ocx\r\n";
            content += "isregister001=true\r\n";
            
            content += "#票据打印\r\n";
            content += "thirdparty002=UFPrint.ocx\r\n";
            content += "isregister002=true\r\n";
            
            content += "#报表插件\r\n";
            content += "thirdparty003=cellweb5.ocx\r\n";
            content += "isregister003=false\r\n";
            content += "thirdparty004=CellWChs.dll\r\n";
            content += "isregister004=true\r\n";
            content += "thirdparty005=cellweb5.inf\r\n";
            content += "isregister005=true\r\n";
            content += "thirdparty006=Chart10W.dll\r\n";
            content += "isregister006=true\r\n";
            content += "thirdparty007=HAdo.dll\r\n";
            content += "isregister007=true\r\n";

            content += "#票据打印\r\n";
            content += "thirdparty008=genebill.ocx\r\n";
            content += "isregister008=false\r\n";
            
            content += "#打印插件(12.1)\r\n";
            content += "thirdparty009=billone.ocx\r\n";
            content += "isregister009=false\r\n";
            content += "#Chrome、Firefox插件\r\n";
            content += "thirdparty010=npBillOne.dll\r\n";
            content += "isregister010=false\r\n";
            content += "#BillOne核心组件\r\n";
            content += "thirdparty011=TGeneBill.ocx\r\n";
            content += "isregister011=false\r\n";

            content += "#Excell插件\r\n";
            content += "thirdparty012=YRWXls.ocx\r\n";
            content += "isregister012=true\r\n";
            
            content += "#条码打印插件\r\n";
            content += "thirdparty013=tsc.ocx\r\n";
            content += "isregister013=true\r\n";
            content += "thirdparty014=zpl.ocx\r\n";
            content += "isregister014=true\r\n";

            content += "#Flash插件\r\n";
            content += "thirdparty015=Flash32_11_7_700_224.ocx\r\n";
            content += "isregister015=true\r\n";

            try
            {
                // Write errors are caught and ignored here, so CreateZipFile goes on to the zip
                // step.
                File.WriteAllText(iniFile, content);
            }
            catch (Exception)
            {
            }
            
        }

        private string GetThirdParty(string content)
        {
            string result = string.Empty;
            XmlDocument xmldoc = new XmlDocument();
            string xmlPath = Server.MapPath("~/SetupLocalINI.xml");
            xmldoc.Load(xmlPath);
            
            return result;
        }
    }

    /// <summary>
    /// Reads the type, flag and key query values and calls the matching cache service method.
    /// Unknown types and flags do nothing.
    /// </summary>
    public class RefreshCacheUIP : BasePage
    {
        /// <summary>
        /// 刷新服务
        /// </summary>
        protected IRefreshCacheService refreshSrv = ServiceFactory.getService<IRefreshCacheService>();

        /// <summary>
        /// A service instance is resolved each time a page instance is constructed.
        /// </summary>
        private IRefreshCacheService cacheSrv = ServiceFactory.getService<IRefreshCacheService>(); 

        protected void Page_Load(object sender, EventArgs e)
        {
            string key = HttpGetter.GetString("key");
            string flag = HttpGetter.GetString("flag");
            // Type is lowercased before matching, and flags are compared ignoring case.
            switch (HttpGetter.GetString("type").ToLower())
            {
                case "data":
                    if (string.Compare(flag, "delete", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cacheSrv.DeleteCache(key);
                    }
                    if (string.Compare(flag, "update", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cacheSrv.UpdateCache(key);
                        break;
                    }
                    break;
                case "mutex":
                    if (string.Compare(flag, "ClearAll", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // ClearAll needs exactly two values. For example, the key "a:x;b:y" yields
                        // x and y.
                        List<string> list = SplitPara(key);
                        if (list.Count == 2)
                        {
                            cacheSrv.ClearAllException(list[0], list[1]);
                        }
                    }
                    if (string.Compare(flag, "Refresh", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cacheSrv.RefreshTaskTime(key);
                    }
                    if (string.Compare(flag, "delete", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cacheSrv.Remove(key);
                    }
                    // Reset calls the same removal as delete.
                    if (string.Compare(flag, "Reset", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cacheSrv.Remove(key);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 拆分参数
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private List<string> SplitPara(string paras)
        {
            List<string> ltResult = new List<string>();
            // Pairs without a colon are skipped, and for "a:b:c" only "b" is kept.
            string[] parastr = paras.Split(new char[] { ';' });
            foreach (string s in parastr)
            {
                string[] ss = s.Split(new char[] { ':' });
                if (ss.Length > 1)
                {
                    ltResult.Add(ss[1]);
                }
            }
            return ltResult;
        }
    }
}
