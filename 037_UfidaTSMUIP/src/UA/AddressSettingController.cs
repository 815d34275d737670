/*
 * Serves AJAX calls that let the user named "admin" read and change the external and internal site
 * addresses, which are stored as the system options "tplussite" and "tplusinnersite", and check
 * whether an address can be reached. Load reads both options and reduces each to its host part,
 * and reports whether the external one uses https. Save turns host strings back into full
 * "http(s)://host/tplus/" URLs, stores them, and then notifies two other services. TestConnnect
 * rejects LAN addresses and sends any other address to CheckConnnect, which probes it over http
 * and then over https.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Interface;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.EAP.NetJoin.Interface;
using System.Text.RegularExpressions;

namespace Ufida.T.SM.UIP.UA
{
    [AjaxNamespace("AddressSettingController")]
    public class AddressSettingController
    {
        /// <summary>
        /// 判断是否局域网ip
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool IsLAN(string input)
        {
            //判断是否是ip格式
            if (!IsIPAddress(input))
            {
                // Anything that is not a dotted numeric address, such as a host name, counts as
                // not LAN here and goes on to the network check.
                return false;
            }

            //判断是否是局域网IP
            return Regex.IsMatch(input, ALLOWABLE_IP_REGEX);
        }

        private readonly string ALLOWABLE_IP_REGEX =
            "(127[.]0[.]0[.]1)|(localhost)|(10[.]\\d{1,3}[.]\\d{1,3}[.]\\d{1,3})|(172[.]((1[6-9])|(2\\d)|(3[01]))[.]\\d{1,3}[.]\\d{1,3})|(192[.]168[.]\\d{1,3}[.]\\d{1,3})";


        /// <summary>
        /// 判断当前输入的输内容是否是IP
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool IsIPAddress(string input)
        {
            return Regex.IsMatch(input, @"^(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])((\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])){3}|(\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])){5})$");
        }

        [AjaxMethod]
        public Dictionary<string, object> Load()
        {
            var userInfo = TPContext.Current.User as UserInfo;

            // Every entry point repeats this check; any user other than "admin" gets an exception
            // instead of data.
            if (userInfo == null || userInfo.UserName != "admin")
            {
                throw new Exception("没有登录，请登录。");
            }

            var getIPService = ServiceFactory.getService<INetJoinIPReporter>();
            var systemOptionService = ServiceFactory.getService<ISystemOptionService>();

            Dictionary<string, object> ret = new Dictionary<string, object>();
            string netWorkAddress = systemOptionService.GetValue("tplussite");
            // The comparison is case-sensitive and looks only at the stored external URL; the
            // inner URL is always written with http.
            if (netWorkAddress.StartsWith("https"))
            {
                ret.Add("ischecked", true);
            }
            else
            {
                ret.Add("ischecked", false);
            }

            var netWorkAddressStr = FetchUrl(netWorkAddress);

            string innerAddress = systemOptionService.GetValue("tplusinnersite");

            var innerAddressStr = FetchUrl(innerAddress);

            ret.Add("NetWorkAddress", netWorkAddressStr);
            ret.Add("innerAddress", innerAddressStr);

            return ret;
        }

        /// <summary>
        /// 抽取适合地址栏http://output/tplus/，取结果output
        /// </summary>
        /// <param name="oriUrl"></param>
        /// <returns></returns>
        private string FetchUrl(string oriUrl)
        {
            var oriUrlAddr = oriUrl.Split('/');
            var result = string.Empty;
            if (oriUrlAddr.Length == 5)
                result = oriUrlAddr[2];
            return result;
        }

        [AjaxMethod]
        public object Save(string address, string inneraddress, bool isHttps, bool withoutCheckConnect)
        {
            var userInfo = TPContext.Current.User as UserInfo;

            if (userInfo == null || userInfo.UserName != "admin")
            {
                throw new Exception("没有登录，请登录。");
            }
            // Only the external address follows isHttps; the inner address is always built with
            // http.
            string fullAddress = string.Format("http://{0}/tplus/", address);
            if(isHttps)
            {
                fullAddress = string.Format("https://{0}/tplus/", address);
            }

            string fullNetAddress = string.Format("http://{0}/tplus/", inneraddress);

            var systemOptionService = ServiceFactory.getService<ISystemOptionService>();
            bool canConnect = true;
            string message = "success";
            try
            {
                if (canConnect)
                {
                    //地址为空则在收到的地址存空值
                    if (string.IsNullOrEmpty(address))
                    {
                        fullAddress = "";
                    }
                    systemOptionService.Update("tplussite", fullAddress);

                    if (string.IsNullOrEmpty(inneraddress))
                    {
                        fullNetAddress = "";
                    }

                    systemOptionService.Update("tplusinnersite", fullNetAddress);

                    // Runs only after both options are written, and the DST user service receives
                    // the external URL in its stored form, which may be empty.
                    ServiceFactory.getService<INetJoinIPReporter>().IPReporting();
                    ServiceFactory.getService<Lanmeria.T.DST.Interface.IDSTUser>().UpdateTPlusSiteToDst(fullAddress);
                }
                else
                {
                    message = "connecterror";
                }

            }
            catch (Exception ex)
            {
                // On failure the exception text becomes the message and result is false; the
                // response is still returned to the caller rather than thrown.
                message = ex.Message;
                canConnect = false;
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }

            return new
            {
                result = canConnect,
                message = message
            };

        }

        [AjaxMethod]
        public object TestConnnect(string address)
        {
            var userInfo = TPContext.Current.User as UserInfo;

            if (userInfo == null || userInfo.UserName != "admin")
            {
                throw new Exception("没有登录，请登录。");
            }
            address = address.Trim();
            string message = "success";
            string checkAddress = address;
            bool ret = true;

            //输入的IP或者网址，如果有端口的全部去除
            if (checkAddress.Contains(":"))
            {
                var addr = checkAddress.Split(':');
                if (addr.Length > 1)
                {
                    checkAddress = addr[0];
                }
            }
            if (IsLAN(checkAddress))//如果是局域网地址，弹框提示不可保存
            {
                ret = false;
                message = "localiperror";
            }
            else
            {
                ret = CheckConnnect(address);
                if (!ret)
                {
                    message = "connecterror";
                }
            }

            return new
            {
                result = ret,
                message = message
            };
        }

        private bool CheckConnnect(string address)
        {
            if (!address.StartsWith("http://") && !address.StartsWith("https://"))
            {
                address = string.Format("http://{0}/tplus/", address);
            }

            var getIPService = ServiceFactory.getService<INetJoinIPReporter>();
            bool ret = true;
            try
            {
                ret = getIPService.CheckNetWork(address, -1);
                if (!ret)
                {
                    if (!address.Contains("https:"))
                    {
                        address = address.Replace("http:", "https:");
                        ret = CheckConnnect(address);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the probe are reported to the handler and count as not
                // reachable.
                ret = false;
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }

            return ret;
        }
    }
}
