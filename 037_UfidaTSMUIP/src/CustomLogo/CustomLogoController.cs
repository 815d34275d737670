/*
 * Web API endpoints that read and save the custom login logo and the per-account portal logos.
 * Logo metadata is kept through the ICustomLogo service, and image files live under the site's
 * UserImages folder. Reads recreate a missing file from the base64 image the service returns.
 * Saves decode uploaded base64 into a new GUID-named file, persist the metadata, and only then
 * delete the replaced files. GetUserImagePath confines every file name to UserImages, and
 * Base64StringToImage writes the files. Public methods catch their exceptions and return Code 1
 * with message type 3; success is Code 0 with type 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.Interface.CustomLogo;
using Ufida.T.SM.DTO.CustomLogo;
using System.IO;
using System.Drawing;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.SM.UIP.CustomLogo
{
    public class CustomLogoController : TApiControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger("CustomLogoController");
        /// <summary>
        /// 加载自定义登录logo方法
        /// </summary>
        /// <returns></returns>
        public LoginLogoValue getLogo()
        {
            // Unlike getLoginLogo, this method makes no session check. However, when the image
            // file has to be recreated, Base64StringToImage needs a logged-in user, and without
            // one the call ends in the catch with Code 1.
            LoginLogoValue res = new LoginLogoValue();
            ReturnMessage retMessage = new ReturnMessage();
            try
            {
                ICustomLogo customLogoVer = ServiceFactory.getService<ICustomLogo>();
                CustomLogoDTO loginLogoInfo = customLogoVer.GetLoginLogo();
                // A null DTO leaves Data unset, and the result still reports success.
                if (loginLogoInfo != null)
                {
                    string savePath = GetUserImagePath(loginLogoInfo.logo);
                    // The file is restored from the stored base64 only when it is missing on disk;
                    // an existing file is left as is. GetUserImagePath throws for a name that
                    // resolves outside UserImages.
                    if (!File.Exists(savePath))
                    {
                            string imgBase64 = customLogoVer.GetLoginLogoImg();
                            Dictionary<string, string> decodeData = customLogoVer.DecImgBase64(imgBase64);
                            // Nothing is written when the decoded data has no base64 entry. When
                            // it has one, the imgtype entry is read too, and a missing imgtype
                            // throws KeyNotFoundException into the catch.
                            if (decodeData.ContainsKey("base64"))
                            {
                                string base64 = decodeData["base64"];
                                string imgtype = decodeData["imgtype"];
                                Base64StringToImage(base64, imgtype, savePath);
                            }
                    }

                    // Copies the DTO into the client shape, renaming logo to loginLogo and
                    // logoLink to loginLogoLink.
                    loginLogoInfor infor = new loginLogoInfor();
                    infor.id = loginLogoInfo.id;
                    infor.browserTitle = loginLogoInfo.browserTitle;
                    infor.loginLogo = loginLogoInfo.logo;
                    infor.imgUrl = loginLogoInfo.imgUrl;
                    infor.loginLogoLink = loginLogoInfo.logoLink;
                    infor.isCustomLogo = loginLogoInfo.isCustom;
                    res.Data = infor;
                }

                retMessage.Type = 1;
                retMessage.Text = string.Empty;
                res.Code = 0;
                res.Msg = retMessage;

                return res;
            }
            catch (Exception ex)
            {
                // A failure becomes a type 3 message carrying the exception text, and the warning
                // log also keeps the stack trace.
                retMessage.Type = 3;
                retMessage.Text = "提取失败！" + ex.Message;
                res.Code = 1;
                res.Msg = retMessage;
                log.Warn("提取自定义登录logo失败：" + ex.Message + ex.StackTrace);
                return res;
            }
        }

        /// <summary>
        /// Does the same read as getLogo but with a guard: a null, nameless or logged-out user
        /// raises SessionException, which the catch turns into a Code 1 result.
        /// </summary>
        public LoginLogoValue getLoginLogo()
        {
            LoginLogoValue res = new LoginLogoValue();
            ReturnMessage retMessage = new ReturnMessage();
            try
            {
                UserInfo ctx = TPContext.Current.User as UserInfo;
                if (ctx == null || String.IsNullOrWhiteSpace(ctx.UserName) || !ctx.IsLogin)
                {
                    throw new SessionException();
                }

                ICustomLogo customLogoVer = ServiceFactory.getService<ICustomLogo>();
                CustomLogoDTO loginLogoInfo = customLogoVer.GetLoginLogo();
                if (loginLogoInfo != null)
                {
                    string savePath = GetUserImagePath(loginLogoInfo.logo);
                    if (!File.Exists(savePath))
                    {
                        string imgBase64 = customLogoVer.GetLoginLogoImg();
                        Dictionary<string, string> decodeData = customLogoVer.DecImgBase64(imgBase64);
                        if (decodeData.ContainsKey("base64"))
                        {
                            string base64 = decodeData["base64"];
                            string imgtype = decodeData["imgtype"];
                            Base64StringToImage(base64, imgtype, savePath);
                        }
                    }

                    loginLogoInfor infor = new loginLogoInfor();
                    infor.id = loginLogoInfo.id;
                    infor.browserTitle = loginLogoInfo.browserTitle;
                    infor.loginLogo = loginLogoInfo.logo;
                    infor.imgUrl = loginLogoInfo.imgUrl;
                    infor.loginLogoLink = loginLogoInfo.logoLink;
                    infor.isCustomLogo = loginLogoInfo.isCustom;
                    res.Data = infor;
                }

                retMessage.Type = 1;
                retMessage.Text = string.Empty;
                res.Code = 0;
                res.Msg = retMessage;

                return res;
            }
            catch (Exception ex)
            {
                retMessage.Type = 3;
                retMessage.Text = "提取失败！" + ex.Message;
                res.Code = 1;
                res.Msg = retMessage;
                log.Warn("提取自定义登录logo失败：" + ex.Message + ex.StackTrace);
                return res;
            }
        }

        /// <summary>
        /// 保存自定义登录logo方法
        /// </summary>
        /// <param name="loginLogo">自定义登录logoDTO</param>
        /// <returns></returns>
        public LoginLogoValue saveLoginLogo(loginLogoInfor loginLogo)
        {
            // Whether loginLogo.loginLogo is blank picks the case. A blank name with imgUrl set is
            // a new upload. A blank name without imgUrl clears the logo. A non-blank name keeps
            // that existing file.
            try
            {
                UserInfo ctx = TPContext.Current.User as UserInfo;
                if (ctx == null || String.IsNullOrWhiteSpace(ctx.UserName) || !ctx.IsLogin)
                {
                    throw new SessionException();
                }

                string localSavePath = string.Empty; //存储图片
                string logoName = string.Empty;//图片名称
                string cachebase64 = string.Empty;
                ICustomLogo customLogoVer = ServiceFactory.getService<ICustomLogo>();
                //旧的图片文件
                //删除文件使用
                if (string.IsNullOrWhiteSpace(loginLogo.loginLogo))
                {
                    CustomLogoDTO oldloginlogoInfo = customLogoVer.GetLoginLogo();
                    if (oldloginlogoInfo != null && !string.IsNullOrWhiteSpace(oldloginlogoInfo.logo))
                    {
                        localSavePath = GetUserImagePath(oldloginlogoInfo.logo);
                    }
                }
                CustomLogoDTO loginLogoInfo = new CustomLogoDTO();
                // A new upload is written to UserImages under a fresh GUID plus the decoded type;
                // for example, imgtype "png" gives "<guid>.png". So it never overwrites the file
                // it replaces.
                if (!string.IsNullOrWhiteSpace(loginLogo.imgUrl) && string.IsNullOrWhiteSpace(loginLogo.loginLogo))
                {
                    string picName = Guid.NewGuid().ToString();
                    string savePath = HttpContext.Current.Server.MapPath("~") + "\\UserImages\\";
                    cachebase64 = loginLogo.imgUrl;
                    Dictionary<string, string> decodeData = customLogoVer.DecImgBase64(cachebase64);
                    if (decodeData.ContainsKey("base64"))
                    {
                        string base64 = decodeData["base64"];
                        string imgtype = decodeData["imgtype"];
                        logoName = picName + "." + imgtype;
                        Base64StringToImage(base64, imgtype, GetUserImagePath(logoName));
                    }
                }

                loginLogoInfo.browserTitle = loginLogo.browserTitle;
                // The login logo is stored under account number "0", the same number
                // getPortalLogoList falls back to in private deployments.
                loginLogoInfo.cAcc_Num = "0";
                // If the upload had no base64 entry, logoName is still empty and the stored logo
                // name is cleared.
                if (string.IsNullOrWhiteSpace(loginLogo.loginLogo))
                {
                    loginLogoInfo.logo = logoName;
                }
                else
                {
                    // The returned path is not used; the call makes a name that resolves outside
                    // UserImages throw before anything is saved.
                    GetUserImagePath(loginLogo.loginLogo);
                    loginLogoInfo.logo = loginLogo.loginLogo;
                }
                // Stores the raw uploaded string; it stays empty when an existing file name is
                // kept.
                loginLogoInfo.imgUrl = cachebase64;
                loginLogoInfo.logoLink = loginLogo.loginLogoLink;
                loginLogoInfo.isCustom = loginLogo.isCustomLogo;
                ////保存到数据库
                customLogoVer.SaveLoginLogo(loginLogoInfo);
                //删除原来的图片
                if (!string.IsNullOrWhiteSpace(localSavePath))
                {
                    File.Delete(localSavePath);
                }
                LoginLogoValue resdata = new LoginLogoValue();
                ReturnMessage retMessage = new ReturnMessage();
                retMessage.Type = 1;
                retMessage.Text = "保存成功！";
                resdata.Code = 0;
                resdata.Msg = retMessage;
                return resdata;
            }
            catch (Exception ex)
            {
                log.Warn("保存自定义登录logo失败：" + ex.Message + ex.StackTrace);
                LoginLogoValue resdata = new LoginLogoValue();
                ReturnMessage retMessage = new ReturnMessage();
                retMessage.Type = 3;
                retMessage.Text = "保存失败！" + ex.Message;
                resdata.Code = 1;
                resdata.Msg = retMessage;
                return resdata;
            }
        }

        /// <summary>
        /// 提取账套自定义logo方法
        /// </summary>
        /// <returns></returns>
        public PortalLogoValue getPortalLogoList()
        {
            PortalLogoValue res = new PortalLogoValue();
            List<PortalLogoInfor> portallogoInforList = new List<PortalLogoInfor>();
            ReturnMessage retMessage = new ReturnMessage();
            try
            {
                UserInfo ctx = TPContext.Current.User as UserInfo;
                if (ctx == null || String.IsNullOrWhiteSpace(ctx.UserName) || !ctx.IsLogin)
                {
                    throw new SessionException();
                }

                ICustomLogo customLogoVer = ServiceFactory.getService<ICustomLogo>();
                List<string> admincaccNums = new List<string>();
                admincaccNums = customLogoVer.GetAdminCaccNums();
                // The account numbers come from GetAdminCaccNums. In a private deployment, a null
                // or empty list is replaced by a list holding only "0", the login logo's number.
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.PRIVATE)
                {
                    if (admincaccNums == null || admincaccNums.Count <= 0)
                    {
                        admincaccNums = new List<string>() { "0" };
                    }
                }
                List<CustomLogoDTO> portallogoInfoList = customLogoVer.GetPortalLogoList(admincaccNums);
                // A null list from the service gives an empty Data list with success.
                if (portallogoInfoList != null)
                {
                    foreach (var portallogoInfo in portallogoInfoList)
                    {
                        PortalLogoInfor infor = new PortalLogoInfor();
                        // As in getLogo, a missing file is rebuilt, here from the image stored for
                        // that account number.
                        string savePath = GetUserImagePath(portallogoInfo.logo);
                        if (!File.Exists(savePath))
                        {
                            string imgBase64 = customLogoVer.GetLogoImg(portallogoInfo.cAcc_Num);
                            Dictionary<string, string> decodeData = customLogoVer.DecImgBase64(imgBase64);
                            if (decodeData.ContainsKey("base64"))
                            {
                                string base64 = decodeData["base64"];
                                string imgtype = decodeData["imgtype"];
                                Base64StringToImage(base64, imgtype, savePath);
                            }
                        }
                        // Account numbers go out left-padded to six digits, so "1" becomes
                        // "000001"; savePortalLogoList trims the zeros off again before saving.
                        infor.cAcc_Num = portallogoInfo.cAcc_Num.PadLeft(6, '0');
                        infor.cAcc_Name = portallogoInfo.cAcc_Name;
                        infor.browserTitle = portallogoInfo.browserTitle;
                        infor.portalLogo = portallogoInfo.logo;
                        infor.imgUrl = portallogoInfo.imgUrl;
                        infor.portalLogoLink = portallogoInfo.logoLink;
                        infor.isCustomLogo = portallogoInfo.isCustom;

                        portallogoInforList.Add(infor);
                    }
                }

                retMessage.Type = 1;
                retMessage.Text = string.Empty;
                res.Code = 0;
                res.Msg = retMessage;
                res.Data = portallogoInforList;

                return res;
            }
            catch (Exception ex)
            {
                retMessage.Type = 3;
                retMessage.Text = "提取失败！" + ex.Message;
                res.Code = 1;
                res.Msg = retMessage;
                log.Warn("提取自定义账套logo失败：" + ex.Message + ex.StackTrace);
                return res;
            }
        }

        /// <summary>
        /// 保存账套自定义logo方法
        /// </summary>
        /// <param name="portallogo">账套自定义logoDTO</param>
        /// <returns></returns>
        public PortalLogoValue savePortalLogoList(PortalLogoInforRet portallogo)
        {
            PortalLogoValue res = new PortalLogoValue();
            ReturnMessage retMessage = new ReturnMessage();
            try
            {
                UserInfo ctx = TPContext.Current.User as UserInfo;
                if (ctx == null || String.IsNullOrWhiteSpace(ctx.UserName) || !ctx.IsLogin)
                {
                    throw new SessionException();
                }
                List<string> deletePictures = new List<string>();//存储待删除的账套图片
                List<CustomLogoDTO> setInfos = new List<CustomLogoDTO>();
                ICustomLogo customLogoVer = ServiceFactory.getService<ICustomLogo>();
                //删除文件使用
                //旧的图片文件
                List<CustomLogoDTO> portallogoInfoList = customLogoVer.GetPortalLogoList(portallogo.accounts);
                // Files are queued for deletion only when no existing portalLogo name is sent,
                // which means a new upload or a clear. When a name is kept, every file stays in
                // place.
                if (string.IsNullOrWhiteSpace(portallogo.portalLogo))
                {
                    foreach (var portallogoInfo in portallogoInfoList)
                    {
                        if (!string.IsNullOrWhiteSpace(portallogoInfo.logo))
                        {
                            string savePath = GetUserImagePath(portallogoInfo.logo);
                            deletePictures.Add(savePath);
                        }
                    }
                }

                // One DTO is built per account. For a new upload the image is decoded and written
                // again on each pass, so each account gets its own GUID-named file; three accounts
                // produce three files with the same content.
                foreach (var cAccNum in portallogo.accounts)
                {
                    string logoName = string.Empty;
                    string cachebase64 = string.Empty;
                    CustomLogoDTO portallogoInfo = new CustomLogoDTO();
                    if (!string.IsNullOrWhiteSpace(portallogo.imgUrl) && string.IsNullOrWhiteSpace(portallogo.portalLogo))
                    {
                        string picName = Guid.NewGuid().ToString();
                        string savePath = HttpContext.Current.Server.MapPath("~") + "\\UserImages\\";
                        string imgBase64 = portallogo.imgUrl;
                        cachebase64 = imgBase64;
                        Dictionary<string, string> decodeData = customLogoVer.DecImgBase64(imgBase64);
                        if (decodeData.ContainsKey("base64"))
                        {
                            string base64 = decodeData["base64"];
                            string imgtype = decodeData["imgtype"];
                            logoName = picName + "." + imgtype;
                            Base64StringToImage(base64, imgtype, GetUserImagePath(logoName));
                        }
                    }

                    portallogoInfo.browserTitle = portallogo.browserTitle;
                    // Removes the padding added by getPortalLogoList, so "000001" becomes "1".
                    portallogoInfo.cAcc_Num = cAccNum.TrimStart('0');
                    if (string.IsNullOrWhiteSpace(portallogo.portalLogo))
                    {
                        portallogoInfo.logo = logoName;
                    }
                    else
                    {
                        // Only validates the shared name; the path itself is not used.
                        GetUserImagePath(portallogo.portalLogo);
                        portallogoInfo.logo = portallogo.portalLogo;
                    }
                    portallogoInfo.imgUrl = cachebase64;
                    portallogoInfo.logoLink = portallogo.portalLogoLink;
                    portallogoInfo.isCustom = portallogo.isCustomLogo;
                    setInfos.Add(portallogoInfo);
                }
                //保存数据到数据库
                customLogoVer.savePortalLogoList(setInfos);

                foreach (var del in deletePictures)
                {
                    if (File.Exists(del))
                        File.Delete(del);
                }
                retMessage.Type = 1;
                retMessage.Text = "保存成功！";
                res.Code = 0;
                res.Msg = retMessage;

                return res;
            }
            catch (Exception ex)
            {
                log.Warn("保存自定义账套logo失败：" + ex.Message + ex.StackTrace);
                retMessage.Type = 3;
                retMessage.Text = "保存失败！" + ex.Message;
                res.Code = 1;
                res.Msg = retMessage;
                return res;
            }
        }

        [HttpPost]
        [ActionName("upload")]
        public string upload()
        {
            return "";
        }

        /// <summary>
        /// Maps a file name to a full path under the site's UserImages folder and throws
        /// ArgumentException when the resolved path falls outside it. For example, "a.png" resolves
        /// to &lt;root&gt;\UserImages\a.png and passes, while "..\x.png" resolves to
        /// &lt;root&gt;\x.png, which does not start with the base directory, so it throws. The
        /// prefix check ignores case, and an empty name gives the folder path itself.
        /// </summary>
        private static string GetUserImagePath(string fileName)
        {
            string baseDir = Path.GetFullPath(HttpContext.Current.Server.MapPath("~") + "\\UserImages\\");
            string fullPath = Path.GetFullPath(baseDir + fileName);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("图片文件名无效");
            }
            return fullPath;
        }

        /// <summary>
        /// Decodes base64 into a Bitmap and saves it to filePath in the format named by imgType:
        /// jpg, bmp, png, gif or icon. It also requires a logged-in user and throws
        /// SessionException otherwise.
        /// </summary>
        protected void Base64StringToImage(string strbase64, string imgType, string filePath)
        {
            try
            {
                UserInfo ctx = TPContext.Current.User as UserInfo;
                if (ctx == null || String.IsNullOrWhiteSpace(ctx.UserName) || !ctx.IsLogin)
                {
                    throw new SessionException();
                }
                // Decoding and loading the bitmap happen before any existing file is deleted, so
                // invalid base64 or image data throws and leaves that file untouched.
                var bytes = Convert.FromBase64String(strbase64);
                using (MemoryStream memLogo = new MemoryStream(bytes))
                using (Bitmap img = new Bitmap(memLogo))
                {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                // The match is exact and case-sensitive, so values such as "PNG" or "jpeg" fall
                // through to the JPEG default.
                switch (imgType)
                {
                    case "jpg":
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case "bmp":
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case "png":
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    case "gif":
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case "icon":
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Icon);
                        break;
                    default:
                        img.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                }

                memLogo.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
