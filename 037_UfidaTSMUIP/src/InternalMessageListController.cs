/*
 * Serves the message center list page for either the inbox or the sent box, depending on the
 * page's business code. FindPage builds the query: it drops any incoming "order by", scopes inbox
 * rows to the current user, sorts by the saved column setup, and fetches one page through the
 * message center service. It then reshapes the result for display by adding a readable priority
 * column and trimming message bodies. The remaining Ajax methods mark messages read, delete them
 * and check voucher or warning access, and the ITree members fill a one-level side tree with enum
 * items.
 */
using AjaxPro;
using Ufida.T.BAP.Web.Base.AjaxAction;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Attribute;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.SM.MessageCenter.DTO;
using System.Data;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Util.Helper;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.Base.ClassHelper;
using Ufida.T.EAP.Util.Constant;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using System.Linq;
using Ufida.T.EAP.Exception;
using Ufida.T.UIP.SM.MessageCenter;
using Ufida.T.EAP.Report.Interface;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 消息中心列表界面控制层。
    /// </summary>
    [Ufida.T.BAP.Web.Base.Attribute.ClientObject("Ufida.T.SM.Client.MessageCenter_SYS2525")]
    public class InternalMessageListController : BaseInfoListController<IEntityService<UFMessage>, UFMessage>, ITree
    {
        /// <summary>
        /// Shared by FindPage, FindById, ReadMessage, ReadMessages and Delete; it is created once
        /// per controller instance when the field is initialised.
        /// </summary>
        private IMessageCenterService messageCenterService = ServiceFactory.getService<IMessageCenterService>();

        /// <summary>
        /// After the base period-carry handling runs, the "Message" function is forced back to
        /// Normal so the message list stays usable.
        /// </summary>
        public override void ProcessPeriodCarry()
        {
            base.ProcessPeriodCarry();
            UiFunction.SetFunction("Message", FunctionState.Normal);
        }

        /// <summary>
        /// Picks the box: the business code "sys2525", compared without regard to case, means the
        /// inbox ("ReceiveMessage"). Any other code, including null, means the sent box
        /// ("SendMessage").
        /// </summary>
        private string internalMessageType
        {
            get
            {
                return  string.Equals(this.BusinessCode, "sys2525", StringComparison.OrdinalIgnoreCase)?"ReceiveMessage":"SendMessage";
            }
        }

        /// <summary>
        /// Repeats the search-name choice made in Init, but writes it into the parameters sent to
        /// the client object so both sides agree on the default search panel.
        /// </summary>
        protected override void SetRegisterClientObjectParam(Dictionary<string, string> param)
        {
            base.SetRegisterClientObjectParam(param);

            // Applies only when the raw URL contains both "showExit" and "VoucherMessage";
            // otherwise the base search name is kept.
            if (this.RawUrl.Contains("showExit") && (this.RawUrl.Contains("VoucherMessage")))
            {
                //如果"只看任务中心"是打开的，则默认展示"待办"文本框
                if (!this.internalMessageType.Equals("SendMessage", StringComparison.OrdinalIgnoreCase))
                {
                    param["SearchName"] = "VoucherMessageCondition";
                }
                else
                {
                    param["SearchName"] = "VoucherMessageCondition_Send";
                }
            }
        }


        /// <summary>
        /// 取得分页列表数据 响应客户端Fresh操作
        /// </summary>
        /// <returns>返回查询结果</returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            string currentUserIdOql;

            // The sort comes from the user's saved column setup for this list, not from the
            // caller's query. Any "order by" passed in whereOql is therefore cut off below.
            string sortSql = global::ColumnSetHelp.GetSortClauseFromColumnSet(this.UserInfo.UserName, this.ColumnSetName, true);
            // For example, "isunread=1 order by SendTime" becomes "isunread=1 " before the user
            // scope is prepended.
            int orderByIndex = whereOql.IndexOf("order by", StringComparison.OrdinalIgnoreCase);
            if (orderByIndex > 0)
            {
                whereOql = whereOql.Remove(orderByIndex);
            }

            if (!string.IsNullOrEmpty(sortSql))
            {
                sortSql = " order by " + sortSql;
            }
            // Direction tells FindFieldPageWithDirection which box to read: 1 for the inbox, 2 for
            // the sent box.
            int direction = 2;
            if (this.internalMessageType.Equals("SendMessage", StringComparison.OrdinalIgnoreCase))
            {
                // The caller's condition is lowercased as a whole here. Only the exact text "and
                // isunread=1" is removed, so other spacing of that filter passes through
                // unchanged.
                if (!string.IsNullOrEmpty(whereOql))
                {
                    //发件箱没有isunread字段，若后台传入isunread会报错
                    whereOql = whereOql.ToLower().Replace("and isunread=1", " ");
                }

                // The sent box adds no user or delete-flag filter; "1=1" is only there so a
                // following " and ..." still reads as valid.
                currentUserIdOql = " 1=1 ";
                direction = 2;
            }
            else
            {
                // Inbox rows are limited to the signed-in user's undeleted copies. With a caller
                // filter, the result reads "UserId='<id>' and isDelete=0  and isunread=1 ".
                currentUserIdOql = string.Format("UserId='{0}' and isDelete=0 ", this.UserInfo.UserID);
                direction = 1;
            }

            if (!string.IsNullOrEmpty(whereOql))
            {
                whereOql = currentUserIdOql + " and " + whereOql;
            }
            else
            {
                whereOql = currentUserIdOql;
            };
            //替换plt_message中Body字段为Varchar形式，否则将出现按照Body Gropu时出现text、ntext、image类型不可用于该操作
            if ((!string.IsNullOrEmpty(sortSql)) && (sortSql.ToLower().Contains("[body]")))
            {
                // For example, a saved sort of "[Body] desc" becomes "CAST([Body] AS VARCHAR)
                // desc". The match ignores case, so "[body]" is rewritten the same way.
                sortSql = Regex.Replace(sortSql, "\\[body\\]", "CAST([Body] AS VARCHAR)", RegexOptions.IgnoreCase);
            }
            // TotalCount and TotalPage are passed by ref and filled by the service for the pager.
            // PageIndex and PageSize choose the page returned.
            UFTable calverix = this.messageCenterService.FindFieldPageWithDirection(ref this.TotalCount, ref this.TotalPage, whereOql, sortSql, this.PageIndex, this.PageSize, direction);
            //将Priority列改名为MessagePriority，并相应地往结果集中添加显示优先级名称的Priority字段
            calverix.DataTable.Columns["Priority"].ColumnName = "MessagePriority";
            // The computed column maps the numeric MessagePriority to a display name. A value
            // equal to Fake or to Normal gets that priority's name, and any other value falls
            // through to the Urgence name.
            DataColumn dc = new DataColumn("Priority");
            dc.Expression = string.Format("IIF(MessagePriority={0},'{1}',IIF(MessagePriority={2},'{3}','{4}'))", (int)MessagePriority.Fake, GetPriority(MessagePriority.Fake), (int)MessagePriority.Normal, GetPriority(MessagePriority.Normal), GetPriority(MessagePriority.Urgence));
            calverix.DataTable.Columns.Add(dc);
            // Body trimming applies only to inbox rows. Sent-box bodies are returned exactly as
            // fetched.
            if (calverix.DataTable.Rows.Count > 0 && !this.internalMessageType.Equals("SendMessage", StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 0; i < calverix.DataTable.Rows.Count; i++)
                {
                    // Only two category values change the row: query messages get an empty body,
                    // and system messages get their HTML body reduced to text. Rows with any other
                    // category keep their body.
                    switch (Convert.ToString(calverix.DataTable.Rows[i]["Category"]))
                    {
                        case "查询消息":
                            calverix.DataTable.Rows[i]["Body"] = string.Empty;//查询消息列表显示消息标题
                            break;
                        case "系统消息":
                            string strHtml = Convert.ToString(calverix.DataTable.Rows[i]["Body"]);//系统消息列表显示正文的纯文本

                           // Null or empty bodies skip StripHT and are written back unchanged.
                           calverix.DataTable.Rows[i]["Body"]= string.IsNullOrEmpty(strHtml)? strHtml:this.StripHT(strHtml);
                            break;
                    }
                }
            }

            return calverix;
        }

        /// <summary>
        /// Produces plain text from HTML. For example, "&lt;p&gt;Hi&amp;nbsp;there&lt;/p&gt;" loses
        /// both tags to give "Hi&amp;nbsp;there", then loses "&amp;nbsp;" to give "Hithere". Any
        /// stray "&lt;" or "&gt;" left after tag removal is also dropped.
        /// </summary>
        private string StripHT(string strHtml)
        {
            Regex regex = new Regex("<.+?>", RegexOptions.IgnoreCase);//定义正则表达式用来匹配 html 标记
            return regex.Replace(strHtml, "").Replace("<","").Replace(">","").Replace("&nbsp;", "");//替换掉 html 标记 以及 "<"  ">"
        }

        protected override void SetState()
        {
            // Grid sorting is turned on here; the sort order actually applied is the column-setup
            // sort read in FindPage.
            base.Grid.AllowSorting = true;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/js/SM-zn-CN.js");
            AddJsFile("SM/MessageCenter/Js/InternalMessageList.js");
            // Publishes the box type and four localized messages as global JavaScript strings for
            // InternalMessageList.js. Each value is placed inside single quotes exactly as the
            // resource lookup returns it.
            JsRender.Add("var internalMessageType='" + this.internalMessageType +
                "';var ClientTip_Common_Information='" + ResourceHelper.GetResourceValue("SM", "MC_Common_Information") +
                "';var UASessionException='" + ResourceHelper.GetResourceValue("UA", "UASessionException") +
                "';var SM_MessageCenter_NoVoucherAuth='" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_NoVoucherAuth") +
                "';var SM_MessageCenter_NoWarningAuth='" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_NoWarningAuth") +
                "';");
        }

        /// <summary>
        /// 根据ID获取信息对象。
        /// </summary>
        /// <param name="id">主键ID值。</param>
        /// <returns>指定ID的信息对象。</returns>
        public override UFMessage FindById(object id)
        {
            // Loads the message through the message center service rather than the generic entity
            // service the base class is typed on.
            return this.messageCenterService.FindById(id);
        }

        [AjaxMethod]
        public void ReadMessage(string idInBox)
        {
            // Passes false as the state flag for the current user; ReadMessages uses the same flag
            // for a whole batch.
            this.messageCenterService.SetMessageState(idInBox, false, this.UserInfo.UserID);
        }

        [AjaxMethod]
        public void ReadMessages(string idInBoxs)
        {
            // Ids arrive joined by ';' and empty pieces are dropped, so "a;b;;c;" yields the three
            // ids a, b and c.
            IList<string> lstId = new List<string>(idInBoxs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            this.messageCenterService.SetMessageState(lstId, false, this.UserInfo.UserID);
        }

        [AjaxMethod]
        public void Delete(string idInBox, string messageid, int direction)
        {
            // The direction value from the client (1 inbox, 2 sent box, matching FindPage) tells
            // the service which box copy to remove.
            this.messageCenterService.DeleteMessageFromMessageBox(idInBox, messageid, direction);
        }

        [AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool IsSessionTimeOut()
        {
            // The attribute asks for read access to session state so the timeout check can inspect
            // the session.
            return new CardHelper().IsSessionTimeOut();
        }

        [AjaxMethod]
        //tagName，预警或单据的名称
        public object HasAuth(string tagName)
        {
            // With no tag name there is nothing to check, so access is granted and the type
            // reported is "other".
            if (string.IsNullOrEmpty(tagName))
            {
                return new { hasAuth = true, messageType = "other" };
            }
            //单据，组织只有1个
            UFTable calverix = ServiceFactory.getService<IVoucherTypeService>().FindTable(string.Format("[name]='{0}'", tagName.Replace("'", "''")));
            // No voucher of that name means the tag is treated as a warning. Three message-center
            // source names are renamed first to the names under which those warnings are stored.
            if (calverix.Count == 0)
            {
                //客户订货预警的名称在后台存的是"客户未订货预警"，而消息中心的来源是"客户订货预警"，"客户销货预警"，"客户拜访预警"，要进行转换。
                if (tagName == "客户拜访预警")
                {
                    tagName = "客户未拜访预警";
                }
                else if (tagName == "客户销货预警")
                {
                    tagName = "客户未销货预警";
                }
                else if(tagName == "客户订货预警")
                {
                    tagName = "客户未订货预警";
                }

                string param = string.Empty;
                // Each entry for the "alarm" group is a comma-separated record. The first record
                // containing the tag name as a whole field supplies its fifth field (index 4) as
                // the extra "param" returned to the client.
                string[] lstEnable=ServiceFactory.getService<IMessage>().GetMessageTypeByGroup(new string[] { "alarm" });
                if (lstEnable != null && lstEnable.Length > 0)
                {
                    for (int i = 0; i < lstEnable.Length; i++)
                    {
                        string[] messageTypeInfo = lstEnable[i].Split(',');
                        if (messageTypeInfo.Contains(tagName))
                        {
                            param = messageTypeInfo[4];
                            break;
                        }
                    }
                }
                //预警，需取启用的预警
                IAccountOptionService accSvr = ServiceFactory.getService<IAccountOptionService>();
                // Warning switches are looked up as boolean account options of option type 3,
                // using the warning name as the caption.
                string conditon = string.Format(" optiontype=3 and type='bool' and caption=N'{0}'", tagName.Replace("'", "''"));
                var accList = accSvr.GetAccountInfoList(conditon);
                // A warning with no matching option is not blocked: access is granted and the type
                // reported is "other".
                if (accList.Count == 0)
                {
                    return new { hasAuth = true, messageType = "other" };
                }
                if (!string.IsNullOrEmpty(param))
                {
                    // Access needs the first matching option to be enabled, visible and set to
                    // "1". The param field is included only when the alarm records supplied one.
                    return new { hasAuth = accList[0].IsEnable && accList[0].IsVisible && accList[0].Value == "1", messageType = "warning", param = param };
                }
                return new { hasAuth = accList[0].IsEnable && accList[0].IsVisible && accList[0].Value == "1", messageType ="warning" };
            }
            // For a voucher, access means its "disabled" column reads "0". The voucher's code is
            // returned as realCode for the client to use.
            return new { hasAuth = calverix.DataTable.Rows[0]["disabled"].ToString() == "0", messageType = "voucher", realCode = calverix.DataTable.Rows[0]["code"].ToString() };
        }

        [AjaxMethod,AjaxPreventInjection(true)]
        public string GetTabName(string menuCode)
        {
            // Returns the menu's display name, or null when no menu matches the code.
            Ufida.T.EAP.Privilege.DTO.MenuDTO context = ServiceFactory.getService<IMenuService>().GetMenuNameByCode(menuCode);
            if (context != null)
            {
                return context.Name;
            }
            return null;
        }

        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            // Applies only to requests carrying a FromPortal key with a non-empty MessageType. The
            // chosen category clause is appended to DefaultWhereSql before the base class runs the
            // action.
            if (data.ContainsKey("FromPortal") && !string.IsNullOrEmpty(data["MessageType"].ToString()))
            {
                string messageType = data["MessageType"].ToString();
                string messageCategory = string.Empty;
                switch (messageType)
                {
                    case "VoucherMessage":
                        messageCategory = " and category='单据信息' ";
                        break;
                    case "AuditMessage":
                        messageCategory=" and  category='审核通知' ";
                        break;
                    case "SearchMessage":
                        messageCategory=" and  category='查询消息' ";
                        break;
                     case "AlarmMessage":
                        messageCategory=" and  category='预警消息' ";
                        break;
                    // Custom messages also match rows with an empty category.
                    case "CustomMessage":
                        messageCategory=" and  (category='个性化消息' or category='') ";
                        break;
                     case "SysMessage":
                        messageCategory=" and  category='系统消息' ";
                        break;
                    // Any unrecognised MessageType gets the same filter as CustomMessage.
                    default:
                        messageCategory = " and  (category='个性化消息' or category='') ";
                        break;
                }
                
                this.DefaultWhereSql += messageCategory;
            }
            return base.ExecuteAjaxActionInternal(action, data);
        }

        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            // Opening the list from the portal's voucher view preselects the to-do search
            // condition, with a separate condition for the sent box.
            if (this.RawUrl.Contains("showExit") && (this.RawUrl.Contains("VoucherMessage")))
            {
                //如果"只看任务中心"是打开的，则默认展示"待办"文本框
                if (!this.internalMessageType.Equals("SendMessage", StringComparison.OrdinalIgnoreCase))
                {
                    this.SearchName = "VoucherMessageCondition";
                }
                else
                {
                    this.SearchName = "VoucherMessageCondition_Send";
                }
            }
        }

        /// <summary>
        /// 根据消息级别获取名称。
        /// </summary>
        /// <param name="priority">优先级</param>
        /// <returns>优先级名称</returns>
        public static string GetPriority(MessagePriority priority)
        {
            // Each priority maps to the name of one fixed enum item. Fake and any value not listed
            // share the same item.
            var enumSvr = ServiceFactory.getService<IEnumService>();
            switch (priority)
            {
                case MessagePriority.Fake:
                    return enumSvr.getEnumItem("957").Name;//"自定义消息"
                case MessagePriority.Normal:
                    return enumSvr.getEnumItem("955").Name;//"普通消息"
                case MessagePriority.Urgence:
                    return enumSvr.getEnumItem("956").Name;//"紧急消息"
                default:
                    return enumSvr.getEnumItem("957").Name;//"自定义消息"
            }
        }

        /// <summary>
        /// 存在已支持自定义格式的报表方案
        /// </summary>
        /// <param name="id">预警的Id</param>
        /// <returns>是否存在报表方案</returns>
        [AjaxMethod]
        public bool IsExistsReportSolution(int id)
        {
            bool isExists = false;
            // Existence is the only test: a non-null solution from the report service for this
            // warning id gives true.
            if (ServiceFactory.getService<IReportService>().GetOnlySolutionById(id) != null)
            {
                isExists = true;
            }
            return isExists;
        }

        public string AddUrl
        {
            get
            {
                // The tree offers no add page, so an empty address is returned.
                return string.Empty;
            }
        }

        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            // Tree clicks need no server-side work; an empty response is returned.
            return new ResponseData();
        }

        /// <summary>
        /// Builds a flat tree: every item of enum "251" becomes a leaf whose text is the item name
        /// and whose value is the item code. The value and level arguments are not consulted, so
        /// every request returns the same list.
        /// </summary>
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> infoList = new List<TreeNodeInfo>();
            IList<EnumItem> lst = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>().GetEnumItems("251", 0);
            foreach (EnumItem item in lst)
            {
                TreeNodeInfo info = new TreeNodeInfo
                {
                    IsLeaf = true,
                    Text = item.Name,
                    Value = item.Code
                };
                infoList.Add(info);
            }
            return infoList;
        }

        public string RootName
        {
            get
            {
                // The tree root's caption is the localized "MC_InterMessage" text from the SM
                // resources.
                return this.GetGlobalResourceObject("SM", "MC_InterMessage").ToString();
            }
        }

        public bool Visible
        {
            get { return true; }
        }

        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return string.Empty; }
        }

        protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit GridHeight
        {
            get
            {
                // A "Height" query value is passed to Unit as given, for example "300px". Without
                // one the grid is 450 high.
                string height = this.Request.QueryString["Height"];
                if (!string.IsNullOrEmpty(height))
                {
                    return new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(height);
                }
                //修改消息中心默认高度
                return new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(450);
            }
        }

        protected override int TreeSideWidth
        {
            get
            {
                // The same "Height" parameter that resizes the grid also narrows the tree side to
                // 150; otherwise the base width is used.
                if (!string.IsNullOrEmpty(this.Request.QueryString["Height"]))
                {
                    return 150;
                }
                return base.TreeSideWidth;
            }
        }
    }
}
