/*
 * Sets up the edit page for search-type message rules on a generic message view base. The subclass
 * supplies fixed message type, object and rule identifiers and hides the sections this rule kind
 * does not use. On load it fills the message-object combo from an enum list, filtered by admin
 * rights, subscription status, the IsOpenDalrevikOrStart status and per-user account rights. When
 * a subscribed or requested report applies, the list narrows to that one entry. On save it makes
 * sure an SMS template matches the chosen object and checks bought seats for Dalrevik reports. It
 * then runs the base save, stores a trial date key and queues statistics calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.UIP.Base;
using Ufida.T.EAP.DALREVIK.Interface;
using Ufida.T.EAP.AppCrypto.Interface;
using eap = Ufida.T.EAP;


namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// The type arguments tie the base view to the search rule service interface and its DTO, which
    /// CurrentDTO returns.
    /// </summary>
    public class SearchMessageEditView : MessageViewBase<ISearchMessageRule, SearchMessageRuleDTO>
    {
        /// <summary>
        /// 消息类型
        /// EnumID=947
        /// </summary>
        protected override string MessageType
        {
            get
            {
                // Also resolved through enumService.getEnumItem whenever an SMS template needs its
                // MessageType filled, in SaveData, SetSMSTemplateDTOMessageType and
                // GetSMSTemplate.
                return "947";
            }
        }

        /// <summary>
        /// 消息对象
        /// EnumID=246
        /// </summary>
        protected override string MessageObject
        {
            get
            {
                // Passed to enumService.GetEnumItems in LoadMessageObjectData to list the
                // selectable message objects.
                return "246";
            }
        }

        protected override string RuleType
        {
            get
            {
                return "947";
            }
        }

        protected override string RuleTypeId
        {
            get
            {
                return "3";
            }
        }

        /// <summary>
        /// 检索消息规则
        /// </summary>
        protected override string Title
        {
            get
            {
                // The title text is read from the SM resource set under this key.
                return ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SearchMessageRule");
            }
        }

        /// <summary>
        /// 检索消息规则数据对象
        /// </summary>
        private SearchMessageRuleDTO searchMessageRuleDTO
        {
            get
            {
                // Returns the base class's CurrentDTO, so every write made through this property
                // lands on that same object.
                return CurrentDTO;
            }
        }

        private ISearchMessageRule searchRuleService = ServiceFactory.getService<ISearchMessageRule>();

        protected override void AddJsFile2View()
        {
            // Base scripts are added first, then this page's own card script.
            base.AddJsFile2View();

            AddJsFile("SM/MessageCenter/Js/Card/SearchMessageEditView.js");
        }

        protected override void InitControls()
        {
            base.InitControls();
        }

        protected override void InitGrid()
        {
            // 检索消息接收人
            Ctls[ControlType.Receivers] = CurPage.FindControl("divSearchReceivers");

            // The receiver control is stored in Ctls first, so it is already there when
            // base.InitGrid runs.
            base.InitGrid();
        }

        protected override void SetState()
        {
            // Base state is applied first, so the hides below override whatever visibility it set
            // for these sections.
            base.SetState();

            Ctls[ControlType.divContent].Visible = false; // 报表消息内容
            Ctls[ControlType.divAccRecievers].Visible = false; // 账号接收人
            Ctls[ControlType.fieldset_Receivers].Visible = false; // 消息接收人
            Ctls[ControlType.MailAttachment].Visible = false; // 邮箱附件
            Ctls[ControlType.divReceiversAttachments].Visible = false; // 接收人的附件
        }

        protected override void GetBaseDate()
        {
            base.GetBaseDate();

            // Turns the combo's selected value into an enum item on the DTO; the save path later
            // reads MessageObject.Id from it.
            searchMessageRuleDTO.MessageObject = enumService.getEnumItem((Ctls[ControlType.MessageObject] as eap.WebControls.RefComboBox).Value);
        }

        protected override void SaveData()
        {
            #region 检索类消息统一收费，在检索不修改消息模板的情况下提示用户修改消息模板
            // Only in edit mode, and only when the rule points at a stored template but carries no
            // template DTO. The stored template is loaded and compared with the current object; if
            // they differ, a template for the new object is fetched, and one without SelectFields
            // is rejected.
            if (string.Equals(CurPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
            {
                if (searchMessageRuleDTO.IdsMSTemplate != null && searchMessageRuleDTO.SMSTemplateDTO == null)//--1检查消息模板
                {
                    var smsService = ServiceFactory.getService<ISMSTemplate>();
                    var oldTemp = smsService.FindByID(searchMessageRuleDTO.IdsMSTemplate.ToString());
                    // Case-insensitive compare; a result of 0 means the object is unchanged, so
                    // the stored template stays in use.
                    if (String.Compare(oldTemp.MessageObject, searchMessageRuleDTO.MessageObject.Id, true) != 0)
                    {
                        //尝试生成一个消息模板
                        searchMessageRuleDTO.SMSTemplateDTO  =  smsService.FindDtoByObject(searchMessageRuleDTO.MessageObject.Id);
                        if (searchMessageRuleDTO.SMSTemplateDTO != null && !String.IsNullOrEmpty(searchMessageRuleDTO.SMSTemplateDTO.SelectFields))
                        {
                            searchMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem(MessageType);
                        }
                        else
                        {
                            throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                        }
                    }
                }

            }
            #endregion

            // Gives any template attached so far a MessageType if it lacks one.
            SetSMSTemplateDTOMessageType();

            // isgzq drives four later steps: setting Dalrevik, the seat check, FirstUseRptOp and
            // PushStatisticData.
            var isgzq = IsDalrevikForSearchMsg(searchMessageRuleDTO.MessageObject.Id);
            if (isgzq)
            {
                searchMessageRuleDTO.Dalrevik = true;
                // A result of 3 means the function-authorised users outnumber the purchased count;
                // results 0, 1 and 2 let the save go on.
                if (IsBuyCountMoreThanFunctionAuth() == 3)
                {
                    throw new Exception("授权使用人数大于订阅报表的购买使用人数");
                }
            }
            
            // The base save runs only after the template and seat checks pass; any exception above
            // stops it.
            base.SaveData();

            // Both post-save steps receive isgzq and do nothing when it is false.
            FirstUseRptOp(isgzq);

            PushStatisticData(isgzq);
        }


        /// <summary>
        /// Runs after the edit-mode check, so a template fetched there also gets its type; an
        /// existing MessageType is left as it is.
        /// </summary>
        private void SetSMSTemplateDTOMessageType()
        {
            if (searchMessageRuleDTO != null
                && searchMessageRuleDTO.SMSTemplateDTO != null
                && searchMessageRuleDTO.SMSTemplateDTO.MessageType == null)
            {
                searchMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem(MessageType);
            }
        } 
            

        private void PushStatisticData(bool isgzq)
        {
            if (isgzq)
            {
                string sendtimePointId = string.Empty;
                string saveSuccessPointId = string.Empty;
                int rptRowCount = 0;
                int sendtimeRowCount = 0;

                string sendtimeCode = string.Empty;
                Dictionary<string, string> dic = ServiceFactory.getService<ISearchMessageRule>().GetRptPointIdDic();
                // Send-time rule, send-time type and code, message object and object code must all
                // be present, otherwise nothing is recorded.
                if (searchMessageRuleDTO.SendTimeRuleDTO != null && searchMessageRuleDTO.SendTimeRuleDTO.SendTimeType != null && !string.IsNullOrWhiteSpace(searchMessageRuleDTO.SendTimeRuleDTO.SendTimeType.Code) && searchMessageRuleDTO.MessageObject != null && !string.IsNullOrWhiteSpace(searchMessageRuleDTO.MessageObject.Code))
                {
                    // The switch cases below are lower-case, so codes are lowered first; e.g.
                    // object code X1 with send-time type ByWeek builds the key x1_byweek.
                    sendtimeCode = searchMessageRuleDTO.SendTimeRuleDTO.SendTimeType.Code.ToLower();
                    string rptCode = searchMessageRuleDTO.MessageObject.Code.ToLower();

                    // Since this runs after the base save, the count can include the rule just
                    // saved.
                    rptRowCount = this.GetRowsByRptId(searchMessageRuleDTO.MessageObject.Id.ToString());
                    sendtimeRowCount = this.GetSendTimeByRptIdandSentTimeId(searchMessageRuleDTO.MessageObject.Id.ToString(), searchMessageRuleDTO.SendTimeRuleDTO.SendTimeType.Id.ToString());

                    //保存成功数据                    
                    var saveSuccesskey = rptCode + "_savesucess";
                    // A missing key leaves the point id empty, and an empty id skips that
                    // statistics call.
                    saveSuccessPointId = dic.ContainsKey(saveSuccesskey) ? dic[saveSuccesskey] : string.Empty;

                    //发送时机
                    var sendtimekey = string.Empty;
                    // Code new maps to the _immediate suffix; any unmatched code leaves
                    // sendtimekey empty, so its lookup finds a point id only if the dictionary has
                    // an empty key.
                    switch (sendtimeCode)
                    {
                        case "new":
                            sendtimekey = rptCode + "_immediate";
                            break;
                        case "byday":
                            sendtimekey = rptCode + "_byday";
                            break;
                        case "byweek":
                            sendtimekey = rptCode + "_byweek";
                            break;
                        case "bymonth":
                            sendtimekey = rptCode + "_bymonth";
                            break;
                    }

                    sendtimePointId = dic.ContainsKey(sendtimekey) ? dic[sendtimekey] : string.Empty;


                    var staService = ServiceFactory.getService<IStatistic>();

                    // Read once here and captured by each queued lambda below.
                    var userInfo = TPContext.Current.User as UserInfo;

                    //企微行保存成功 
                    if (!string.IsNullOrWhiteSpace(saveSuccessPointId))
                        ServiceFactory.Async(() =>
                        {
                            // Queued through ServiceFactory.Async rather than called inline; the
                            // value sent is the count of dalrevik rules for this object.
                            staService.RecordStatus(saveSuccessPointId, userInfo, ClientType.DALREVIK, rptRowCount);
                        });


                    if (!string.IsNullOrWhiteSpace(sendtimePointId))
                    {
                        // Immediate sending records one action per save; scheduled types record a
                        // status carrying the distinct rule and send-time pair count.
                        if (sendtimeCode == "new")
                        {
                            ServiceFactory.Async(() =>
                            {
                                //企微行发送时机
                                staService.RecordAction(sendtimePointId, userInfo, ClientType.DALREVIK, 1);
                            });
                        }
                        else
                        {
                            ServiceFactory.Async(() =>
                            {
                                //企微行发送时机
                                staService.RecordStatus(sendtimePointId, userInfo, ClientType.DALREVIK, sendtimeRowCount);
                            });
                        }
                    }

                }
            }
        }

        private int GetRowsByRptId(string messageObjectId)
        {
            // Counts sm_searchmessagerule rows with this object and dalrevik=1; the id passes
            // through EscapeSqlValue before it is placed inside the quoted literal.
            var sql = string.Format("select id from sm_searchmessagerule where messageobject='{0}' and dalrevik=1 ", EscapeSqlValue(messageObjectId));
            return this.GetRowCount(sql);
        }

        private int GetSendTimeByRptIdandSentTimeId(string messageObjectId, string sendTimeId)
        {
            // Counts distinct rule and send-time pairs of the given type for this object. Because
            // the join excludes items coded NEW, passing the NEW type's id always yields 0.
            var sql = string.Format(@"select distinct s.id,t.id From sm_searchmessagerule s join sm_sendtimerule t on s.idsendtimerule=t.id join eap_enumitem i on t.sendtimetype=i.id  and  i.code !='NEW'   where s.dalrevik=1 and s.messageobject='{0}' and i.id='{1}'   ", EscapeSqlValue(messageObjectId), EscapeSqlValue(sendTimeId));

            return this.GetRowCount(sql);
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote, e.g. a'b becomes a''b, which is how SQL writes a quote
            // inside a string literal; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        private int GetRowCount(string sql)
        {
            // Only the row count is used; a null table or a null row collection counts as 0.
            var dt = ServiceFactory.getService<ISearchMessageRule>().GetDataTable(sql);
            if (dt != null && dt.Rows != null)
            {
                return dt.Rows.Count;
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 when there is no purchase info or the bought count is 0, and 1 when no
        /// function-authorised users exist. Otherwise it returns 2 when the bought count covers the
        /// users and 3 when they outnumber it. E.g. 5 bought and 7 users gives 3; 5 and 5 gives 2.
        /// </summary>
        public int IsBuyCountMoreThanFunctionAuth()
        {
            var serv = ServiceFactory.getService<ISearchMessageRule>();
            Tuple<int, string, string> datas = serv.GetCompanyBuyInfoByProductId();
            if (datas == null || datas.Item1 == 0)
            {
                return 0;
            }
            IList<String> userList = serv.GetUserIdsByFunctionAuth();
            if (userList == null || userList.Count == 0)
            {
                return 1;
            }
            else if (datas.Item1 >= userList.Count)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        private void FirstUseRptOp(bool isgzq)
        {
            if (isgzq)
            {
                IAppCrypto _crypto = ServiceFactory.getService<IAppCrypto>();
                // The data-source key is checked first; only when it is empty is an org-id key
                // tried. A date 29 days ahead (yyyy-MM-dd) is saved under the last key tried, so a
                // value already stored under either key is never overwritten.
                string key = TPContext.Current.User.DataSource + "_SearchMessage_CSPSubsRpt";
                string subsrptdate = _crypto.Fetch(key);//--1读取旧的加密信息
                if (string.IsNullOrEmpty(subsrptdate))
                {
                    string orgid = GetOrgId();
                    if (!string.IsNullOrWhiteSpace(orgid))
                    {
                        key = orgid + "_SearchMessage_CSPSubsRpt";
                        subsrptdate = _crypto.Fetch(key);
                    }
                    if (string.IsNullOrWhiteSpace(subsrptdate))
                    {
                        _crypto.Save(key, DateTime.Now.AddDays(29).ToString("yyyy-MM-dd"));
                    }
                }
            }
        }

        private string GetOrgId()
        {
            try
            {
                // Any exception from the org lookup becomes an empty string, which makes
                // FirstUseRptOp keep using the data-source key.
                return    ServiceFactory.getService<ICSPService>().GetOrgId();
            }
            catch(Exception)
            {
                return    string.Empty;
            }
        }

        protected override void GetSMSTemplate()
        {
            base.GetSMSTemplate();

            // Dalrevik and Weixin report objects skip the template lookup entirely, so no template
            // is required for them.
            if (IsDalrevikForSearchMsg(searchMessageRuleDTO.MessageObject.Id)||IsWeixinForSearchMsg(searchMessageRuleDTO.MessageObject.Id))
            {
                return;
            }

            // Runs only when no template is attached: the template for the current object is
            // fetched and given a MessageType; if none exists, SM_MC_SMSTemplateIsNotNull is
            // thrown.
            if (searchMessageRuleDTO.SMSTemplateDTO == null)
            {
                if (searchMessageRuleDTO.MessageObject != null && string.Compare("1565", searchMessageRuleDTO.MessageObject.Id.ToString(), true) == 0)//--------是集团合并报表不取消息模板
                {
                    return;
                }
                var smsService = ServiceFactory.getService<ISMSTemplate>();
                searchMessageRuleDTO.SMSTemplateDTO = smsService.FindDtoByObject(searchMessageRuleDTO.MessageObject.Id);
                if (searchMessageRuleDTO.SMSTemplateDTO != null)
                {
                    searchMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem(MessageType);
                }
                else
                {
                    throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                }
            }
        }

        public override void SetDTOMsgTemplate(string MsgTemplate)
        {
            if (!String.IsNullOrEmpty(CurPage.Request.QueryString["ID"]))
            {
                // The session key joins user id, data source, rule id and action with $, e.g.
                // u1$ds1$42$edit; its value is compared with the stored rule's message object id.
                string userDsID = _UserInfo.UserID + "$" + _UserInfo.DataSource + "$" +
                                  CurPage.Request.QueryString["ID"] + "$" + CurPage.Request.QueryString["Action"];

                var dto = (SearchMessageRuleDTO)InvokeMethod("FindById",
                                                           new object[] {CurPage.Request.QueryString["ID"]});

                //如果更改了消息对象，那么生成消息模板的时候需要加载新的，不然会选取原来的消息模板
                if ((dto != null) && (dto.MessageObject != null) && (null != TPContext.Current.Session[userDsID]) &&
                    ((TPContext.Current.Session[userDsID].ToString()) != Convert.ToString(dto.MessageObject.Id)))
                {
                    // Sets the DTO field named by MsgTemplate to null; nothing changes without an
                    // ID in the query string or a session entry under that key.
                    searchMessageRuleDTO.SetFieldValue(MsgTemplate, null);
                }
            }
        }


        protected override void LoadData()
        {
            // Runs after base.LoadData, so the combo matching below sees the DTO the base load set
            // up.
            base.LoadData();

            LoadMessageObjectData();
        }

        /// <summary>
        /// 查询消息类型中的消息对象
        /// </summary>
        private void LoadMessageObjectData()
        {
            // Returns early if the control is not a RefComboBox or already has items, so the list
            // is built only when the combo is empty.
            var mObjectCombo = Ctls[ControlType.MessageObject] as eap.WebControls.RefComboBox;

            if (mObjectCombo == null)
            {
                return;
            }
            if ((mObjectCombo.EnumItems != null) && (mObjectCombo.EnumItems.Count > 0))
            {
                return;
            }

            EnumItem[] enumItem = enumService.GetEnumItems(MessageObject, 0);

            List<EnumItem> lstEnumItem = new List<EnumItem>();
            EnumItem defaultValue = null;

            ISearchMessageRule searchMsgService = ServiceFactory.getService<ISearchMessageRule>();
            bool isAdmin = searchMsgService.IsAdmin();

            // Maps rpttype to the lower-case enum item id for settings flagged dalrevik; its
            // values mark which message objects are subscription reports.
            var dic = GetDalrevikRptIdDic();

            bool editState = false;
            if (string.Equals(CurPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
                editState = true; // 编辑
            bool isCanSubscribe = false;
            var rptSubStatus = searchMsgService.GetCspSubsRptStatus();/*
                 * 0-The authority is invalid because you do not buy the service or the service is outdated.
                 * 1-No subscription: it can be subscribed if you have the authority and buy the service.
                 * 2-Not Subscribed: Subscribed 
                 * 3-Subscribed: Can be cancelled after subscription
                 * 4-Subscribed: it can only be checked and can not be opened (unless the report is opened 3 days ago.
                 * . if you meet one of the conditions - have subscribe report authority and are buying it or you are subscibered before it is canceld
                */
            switch (rptSubStatus)
            {
                // Statuses 1 and 3 allow subscribing and 2 and 4 allow it only when editing.
                // Status 5 never allows it, 0 does only with isfirstsubscribe in the query string,
                // and any other value leaves it false.
                case 1:
                case 3:
                    isCanSubscribe = true;
                    break;
                case 2:
                case 4:
                    if (editState)
                    {
                        isCanSubscribe = true;
                    }
                    else
                    {
                        isCanSubscribe = false;
                    }
                    break;
                case 5://没权限的话，就要值显示已经订阅的
                    isCanSubscribe = false;
                    break;
                case 0:
                    isCanSubscribe = false;
                    if (CurPage.Request.QueryString["isfirstsubscribe"] != null)
                    {
                        isCanSubscribe = true;
                    }
                    break;
            }

            if (isCanSubscribe)
            {
                // Even when allowed, subscribing is switched off unless this status is 2 or 3.
                var statusFlag = searchMsgService.IsOpenDalrevikOrStart();
                if (statusFlag != 2 && statusFlag != 3)//未启用企业微信 和未启用 不允许开启订阅报表类的检索型消息
                {
                    isCanSubscribe = false;
                }
            }


            bool hasSubed = false;
            bool hasOwnOpenWx = false;

            hasOwnOpenWx = ServiceFactory.getService<ISearchMessageRule>().IsHasOwnOpenWx(); //是否自行开通微信账号

            // Items are kept in enum order, and the first item kept becomes the default unless a
            // subscription match sets one.
            foreach (EnumItem item in enumItem)
            {
                //过滤掉 发布报表检索类 及自定义的消息对象
                if (string.Equals(item.Code, "EAP_PublishReport", StringComparison.OrdinalIgnoreCase)
                    || item.CustomUse)
                    continue;

                if (string.Equals(item.Code, "CS_FundMessage",
                    StringComparison.OrdinalIgnoreCase))
                {
                    if (!hasOwnOpenWx)//如果没有开通微信则不显示资金流水和每日未交换金额表
                    {
                        continue;
                    }
                    // CS_FundMessage is kept only when the current user's id is in the
                    // Weixin-authorised list.
                    var arrAccCnts = ServiceFactory.getService<ISearchMessageRule>().GetUserIdsByWeixinAuth();
                    var curUser = TPContext.Current.User as UserInfo;
                    if (!arrAccCnts.Contains(curUser.UserID))
                        continue;
                }

                // For non-admins, or when subscribing is off, subscription-report objects are
                // skipped. The one exception is the object this rule already uses with Dalrevik
                // set, which ends the loop as the only entry.
                if (!isAdmin || !isCanSubscribe) //owner must be admin.
                {
                    //微信版的检索类消息不能编辑
                    if (dic.ContainsValue(item.Id.ToLower()))
                    {
                        if (searchMessageRuleDTO != null && item.Id == searchMessageRuleDTO.MessageObject.Id && searchMessageRuleDTO.Dalrevik)
                        {
                            hasSubed = true;
                            defaultValue = item;
                            break;
                        }
                        continue;
                    }
                }

                // The rule's own object is selected; the id match ignores case.
                if (searchMessageRuleDTO != null && string.Equals(item.Id, searchMessageRuleDTO.MessageObject.Id, StringComparison.OrdinalIgnoreCase))
                {
                    mObjectCombo.Value = item.Id;
                    mObjectCombo.Text = item.Name;
                }
                else if (CurPage.Request.QueryString["rpttype"] != null)
                {
                    // Used only when the item is not the rule's own object: the rpttype from the
                    // query string selects the report it maps to, which then becomes the only
                    // entry.
                    var rpttype = CurPage.Request.QueryString["rpttype"].ToString();
                    // An rpttype with no entry in the dictionary matches no item.
                    string etId;
                    dic.TryGetValue(rpttype, out etId);
                    if (string.Equals(item.Id, etId, StringComparison.OrdinalIgnoreCase))
                    {
                        mObjectCombo.Value = item.Id;
                        mObjectCombo.Text = item.Name;
                        hasSubed = true;
                        defaultValue = item;
                    }
                }

                lstEnumItem.Add(item);

                // defaultValue keeps the first item added unless a subscription or rpttype match
                // replaces it.
                if (null == defaultValue)
                {
                    defaultValue = item;
                }
            }
            
            // A subscribed or requested report collapses the list to just that item.
            if (hasSubed)
            {
                lstEnumItem.Clear();
                lstEnumItem.Add(defaultValue);
            }

            mObjectCombo.EnumItems = lstEnumItem;
            mObjectCombo.EnumName = "SearchMessageType";             //如果不设置此ID,那么选中某个过滤参数后，再次点击会更新列表。这样在会根据EnumItems更新一次报表列表

            // 默认选择
            if ((defaultValue != null) && string.IsNullOrEmpty(mObjectCombo.Value))
            {
                mObjectCombo.Value = defaultValue.Id;
                mObjectCombo.Text = defaultValue.Name;
            }
        }

		private static readonly ILog log = LogManager.GetLogger("SearchMessageEditView");
        


        /// <returns>rpttype, enumitem.Id</returns>
        private Dictionary<String, String> GetDalrevikRptIdDic()
        {
            // Only rows whose dalrevik column reads 1 are kept. Ids are lowered to match the
            // ToLower lookups in LoadMessageObjectData, and a repeated rpttype would make Add
            // throw.
            var dt = ServiceFactory.getService<ISearchMessageRule>().GetSearchMsgSetting();
            Dictionary<String, String> dic = new Dictionary<string, string>();
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["dalrevik"].ToString() == "1")
                {
                    dic.Add(dr["rpttype"].ToString(), dr["id"].ToString().ToLower());
                }
            }
            return dic;
        }
    }
}
