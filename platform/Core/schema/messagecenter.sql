CREATE TABLE IF NOT EXISTS SM_VoucherMessageRule (id TEXT, code TEXT, name TEXT, ts TEXT, template TEXT, idMessageObject TEXT, iduser TEXT, Category TEXT);
CREATE TABLE IF NOT EXISTS PLT_Message (id TEXT, Subject TEXT, Body TEXT, Category TEXT, Priority INTEGER, SenderId TEXT, SendTime TEXT);
CREATE TABLE IF NOT EXISTS PLT_MessageBox (id TEXT, idMessage TEXT, UserId TEXT, isUnread INTEGER, isDelete INTEGER, direction INTEGER);
CREATE TABLE IF NOT EXISTS SM_DevVoucherMessageSet (id TEXT, DsName TEXT, ModuleCode TEXT, MenuCode TEXT, SendAction TEXT);
CREATE TABLE IF NOT EXISTS SM_DevVoucherMessageCallback (id TEXT, Url TEXT, Token TEXT);
CREATE TABLE IF NOT EXISTS EAP_Attachment (id TEXT, AssociateID TEXT, FileName TEXT, UploadPath TEXT);
CREATE TABLE IF NOT EXISTS SM_SearchMsgSetting (id TEXT, dalrevik INTEGER);
