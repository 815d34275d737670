/*
 * Exposes three AjaxPro methods for watching a cloud deployment: one counts template accounts per
 * edition, one reports database counts per instance, and one lists the server's IPv4 addresses.
 * The first two call InitContext before using any service, because that method installs a session
 * user when the call arrives without one. They then read data through IAccount and, when a
 * threshold is crossed, build an HTML message that GenerateMessageAddress addresses and
 * IMessageCenterService sends. GetAccountList and SendMail discard any exception, so a failing
 * lookup or send returns what was gathered so far instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.MessageCenter.Interface;
namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// Summary description for CloudWatch
    /// </summary>
    [AjaxNamespace("CloudWatch")]
    public class CloudWatch
    {
        /// <summary>
        /// Returns the accounts matching the cState filter and, as a side effect, mails a warning
        /// when any edition has fewer than 10 normal-usage accounts. If a step throws, the caller
        /// gets the empty list created below, or the list already fetched, with no error.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public IList<AccountStruct> GetAccountList()
        {
            IList<AccountStruct> accountStructs = new List<AccountStruct>();
            try
            {
                InitContext();

                string strWhere = " cState=100 ";

                IAccount acc = ServiceFactory.getService<IAccount>();
                accountStructs = acc.GetAccountList(strWhere);

                SendWarning(accountStructs);
            }
            catch (Exception ex)
            {

            }

            return accountStructs;

        }

        /// <summary>
        /// Acts only when the current context has no user. It stores a new GUID string in the
        /// logical call context before asking SessionManager for a session, then fills that session
        /// with a fixed master user and data source and makes that user current. When a user
        /// already exists nothing is changed, so an existing user is kept.
        /// </summary>
        private void InitContext()
        {
            if (TPContext.Current.User == null)
            {
                string colSessionID = Guid.NewGuid().ToString();
                CallContext.SetData("c_u_i_d", colSessionID);
                UserSession userSessionCaller = SessionManager.getSession();
                userSessionCaller = SessionManager.getSession();
                userSessionCaller.setAttribute("UserInfo", new UserInfo() { Name = "master", DataSource = "uftdata170420_600031" });
                TPContext.Current.SetUser(userSessionCaller.getAttribute("UserInfo") as UserInfo);
                userSessionCaller.setAttribute("dsName", "uftdata170420_600031");
                userSessionCaller.setAttribute("MockContext", true);
            }
        }

        /// <summary>
        /// Counting goes through CheckDataBase first, and if every edition has 10 or more accounts
        /// the method returns without sending anything. Otherwise the body gets one red line per
        /// short edition and is sent as HTML to the fixed recipients.
        /// </summary>
        private void SendWarning(IList<AccountStruct> list)
        {
            //普及版
            int popCnt = 0;
            //标准版
            int stdCnt = 0;
            //专业版
            int proCnt = 0;
            if (!CheckDataBase(list, out popCnt, out stdCnt, out proCnt))
            {
                return;
            }

            //发消息
            IMessageCenterService msgService = ServiceFactory.getService<IMessageCenterService>();
            UFMessage message = new UFMessage();
            message.Subject = "TplusCloud 模版库预警！！";
            message.Body = GenerateMsgBody(popCnt, stdCnt, proCnt);
            GenerateMessageAddress(message);
            message.IsBodyHtml = true;
            msgService.SendMessage(message);
        }

        /// <summary>
        /// Sets a fixed sender and appends four recipients to To. Because To is added to and not
        /// replaced, calling this twice on one message would list each recipient twice.
        /// </summary>
        private void GenerateMessageAddress(UFMessage msgData)
        {
            msgData.From = new MessageAddress
            {
                Address = "cloud-warning@mail.example",
                DisplayName = "Cloud预警！",
                Name = "warning"
            };
            msgData.To.Add(new MessageAddress { Name = "收件人甲", DisplayName = "收件人甲", Address = "recipient-a@mail.example" });
            msgData.To.Add(new MessageAddress { Name = "收件人乙", DisplayName = "收件人乙", Address = "recipient-b@mail.example" });
            msgData.To.Add(new MessageAddress { Name = "收件人丙", DisplayName = "收件人丙", Address = "recipient-c@mail.example" });
            msgData.To.Add(new MessageAddress { Name = "收件人丁", DisplayName = "收件人丁", Address = "recipient-d@mail.example" });
        }

        /// <summary>
        /// Appends one HTML line for each count below 10, in parameter order. For example, (12, 9,
        /// 3) gives two lines, for the second and third counts, while (10, 10, 10) gives an empty
        /// string; SendWarning never reaches that last case because CheckDataBase returns false for
        /// it.
        /// </summary>
        private string GenerateMsgBody(int popCnt, int stdCnt, int proCnt)
        {
            StringBuilder sb = new StringBuilder();

            if (popCnt < 10)
            {
                sb.Append("<b><font color=red>普及版备用模版库数量不够啦，只剩下" + popCnt + "个了！</font></b><br>");
            }

            if (stdCnt < 10)
            {
                sb.Append("<b><font color=red>标准版备用模版库数量不够啦，只剩下" + stdCnt + "个了！</font></b><br>");
            }

            if (proCnt < 10)
            {
                sb.Append("<b><font color=red>专业版备用模版库数量不够啦，只剩下" + proCnt + "个了！</font></b><br>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts, per edition code, the accounts whose Version matches in lower case and whose
        /// CState is NormalUsage; accounts with any other version or state are ignored. It returns
        /// true when at least one count is under 10, so counts of 15, 9 and 20 give true. The out
        /// values are set whatever the result.
        /// </summary>
        private bool CheckDataBase(IList<AccountStruct> list, out int popCnt, out int stdCnt, out int proCnt)
        {
            IEnumerable<AccountStruct> popAccounts = list.Where(accountStruct => accountStruct.Version.ToLower() == "tpluspop" &&
                                                                accountStruct.CState == AccountState.NormalUsage);

            IEnumerable<AccountStruct> stdAccounts = list.Where(accountStruct => accountStruct.Version.ToLower() == "tplusstd" &&
                                                                accountStruct.CState == AccountState.NormalUsage);

            IEnumerable<AccountStruct> proAccounts = list.Where(accountStruct => accountStruct.Version.ToLower() == "tpluspro" &&
                                                                accountStruct.CState == AccountState.NormalUsage);

            popCnt = popAccounts.Count();
            stdCnt = stdAccounts.Count();
            proCnt = proAccounts.Count();

            if (popCnt < 10 || stdCnt < 10 || proCnt < 10)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns one line per database instance with its count, then passes the same dictionary
        /// to SendMail. Unlike GetAccountList, an exception from InitContext or
        /// GetDBInstanceAccount reaches the caller.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public List<string> GetDBInstanceInfo()
        {
            InitContext();

            List<string> cntList = new List<string>();
            IAccount acc = ServiceFactory.getService<IAccount>();
            Dictionary<string, int> dict = acc.GetDBInstanceAccount();
            foreach (KeyValuePair<string, int> item in dict)
            {
                cntList.Add("实例" + item.Key + "：" + item.Value);
            }

            SendMail(dict);

            return cntList;
        }

        /// <summary>
        /// Treats each instance as having 50 slots and sums the free slots across all instances;
        /// mail goes out only when that sum is under 20. For example, instances holding 40 and 45
        /// give 10 + 5 = 15, so a warning listing both is sent. An empty dictionary gives 0 and
        /// also sends, with only the header line, and an instance holding more than 50 lowers the
        /// sum.
        /// </summary>
        private void SendMail(Dictionary<string, int> dict)
        {
            try
            {
                string instanceIds = string.Empty;
                int useCnt = 0;
                int totalRemain = 0;
                StringBuilder sb = new StringBuilder();
                sb.Append("当前rds 使用情况如下：<br>");
                foreach (KeyValuePair<string, int> item in dict)
                {
                    instanceIds = item.Key;
                    useCnt = item.Value;
                    totalRemain += 50 - useCnt;
                    sb.Append("<font color=red>实例" + instanceIds + "有" + useCnt + "个库</font><br>");
                }

                if (totalRemain < 20)
                {
                    sb.Append("请考虑增加rds资源！<br>");
                    IMessageCenterService msgService = ServiceFactory.getService<IMessageCenterService>();
                    UFMessage message = new UFMessage();
                    message.Subject = "TplusCloud Rds实例预警！！";
                    message.Body = sb.ToString();
                    GenerateMessageAddress(message);
                    message.IsBodyHtml = true;
                    msgService.SendMessage(message);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Resolves the host's own name and joins its IPv4 addresses, each preceded by three
        /// spaces, so the result starts with spaces and is empty when there are none. On an
        /// exception, the exception message is returned instead of addresses.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string GetIPAddress()
        {
            string result = string.Empty;
            try
            {
                IPAddress[] address = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress ip in address)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        result += "   " + ip.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }
    }
}
