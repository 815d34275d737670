CREATE TABLE IF NOT EXISTS SM_VoucherMessageRule (id TEXT, code TEXT, name TEXT, ts TEXT, template TEXT, idMessageObject TEXT, iduser TEXT, Category TEXT, MessageType TEXT, AssociateReceiver TEXT, InternalMessage INTEGER, Mail INTEGER, SMS INTEGER, Priority TEXT, isVisiable INTEGER DEFAULT 1);
-- 预警、查询（报表订阅）、个性消息规则（037 的消息卡片保存，platform MessageRuleService）
CREATE TABLE IF NOT EXISTS SM_WarningMessageRule (id TEXT, code TEXT, name TEXT, ts TEXT, MessageObject TEXT, MessageType TEXT, AssociateReceiver TEXT, InternalMessage INTEGER, Mail INTEGER, SMS INTEGER, Priority TEXT);
CREATE TABLE IF NOT EXISTS SM_SearchMessageRule (id TEXT, code TEXT, name TEXT, ts TEXT, MessageObject TEXT, MessageType TEXT, Dalrevik INTEGER, InternalMessage INTEGER, Mail INTEGER, SMS INTEGER, Priority TEXT);
CREATE TABLE IF NOT EXISTS SM_IndMessageRule (id TEXT, code TEXT, name TEXT, ts TEXT, MessageObject TEXT, MessageType TEXT, Subject TEXT, Body TEXT, AssociateReceiver TEXT, InternalMessage INTEGER, Mail INTEGER, SMS INTEGER, Priority TEXT, ReceiversAttachmentId TEXT, ReceiversAttachment INTEGER);
-- 单据消息规则勾选的发送时段（枚举 238），随规则存取
CREATE TABLE IF NOT EXISTS VoucherMessageSendTime (id INTEGER, IdSM_VoucherMessageRule TEXT, SendTime TEXT);
-- 报表手工发送的设置：菜单（code）、报表名（name）、用户一份；接收人在 SM_MessageReceivers（MessageType 949）
CREATE TABLE IF NOT EXISTS SM_ReportManualSendRule (id TEXT, code TEXT, name TEXT, ts TEXT, iduser TEXT);
CREATE TABLE IF NOT EXISTS SM_MessageReceivers (id TEXT, IdmessageRule TEXT, MessageType TEXT, IduserDTO TEXT, UserAccount TEXT, IdpersonDTO TEXT, Email TEXT, Phone TEXT, IdMember TEXT);
-- 消息对象的默认消息模板（ISMSTemplate）：MessageObject 是卡片给的键（单据类型 id、预警项编码、报表项 id），SendTime 发送时段（无则空串），Dalrevik 1 是发工作圈/内部消息的内容
CREATE TABLE IF NOT EXISTS SM_SMSTemplate (id TEXT, MessageObject TEXT, SendTime TEXT DEFAULT '', Dalrevik INTEGER DEFAULT 0, SelectFields TEXT);
CREATE TABLE IF NOT EXISTS PLT_Message (id TEXT, Subject TEXT, Body TEXT, Category TEXT, Priority INTEGER, SenderId TEXT, SendTime TEXT);
CREATE TABLE IF NOT EXISTS PLT_MessageBox (id TEXT, idMessage TEXT, UserId TEXT, isUnread INTEGER, isDelete INTEGER, direction INTEGER);
CREATE TABLE IF NOT EXISTS SM_DevVoucherMessageSet (id TEXT, DsName TEXT, ModuleCode TEXT, MenuCode TEXT, SendAction TEXT);
CREATE TABLE IF NOT EXISTS SM_DevVoucherMessageCallback (id TEXT, Url TEXT, Token TEXT);
CREATE TABLE IF NOT EXISTS EAP_Attachment (id TEXT, AssociateID TEXT, FileName TEXT, UploadPath TEXT);
CREATE TABLE IF NOT EXISTS SM_SearchMsgSetting (id TEXT, dalrevik INTEGER);
