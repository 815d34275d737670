-- 037 system tools and apps (J126-J134): app servers, hardware sizing, the accounts' e-invoice connection, POS terminals (system data source);
-- boards, TOP apps (the account's)
CREATE TABLE IF NOT EXISTS SM_Server (ID TEXT, Name TEXT, IP TEXT, ServiceType TEXT, OutIP TEXT, CPU TEXT, Memory TEXT, ServerStatus TEXT, Memo TEXT);
CREATE TABLE IF NOT EXISTS SM_HdConfig (onlineUserNum INTEGER, onlineInternetUserNum INTEGER, voucherNumPerDayLevel INTEGER, cpu TEXT, memory TEXT, disk TEXT);
CREATE TABLE IF NOT EXISTS EAP_AccountEInvoice (DsName TEXT, AppID TEXT, CertFile TEXT, Pin TEXT);
CREATE TABLE IF NOT EXISTS SM_Pos (ID INTEGER PRIMARY KEY AUTOINCREMENT, AccountNum INTEGER, StoreId INTEGER, StoreCode TEXT, StoreName TEXT, PosCode TEXT, State TEXT, ActivateCode TEXT, Updated TEXT);
CREATE TABLE IF NOT EXISTS SM_Board (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, remark TEXT, timer INTEGER, bgcolor TEXT);
CREATE TABLE IF NOT EXISTS SM_BoardAuth (idboard INTEGER, iduser TEXT);
CREATE TABLE IF NOT EXISTS SM_BoardReport (idboard INTEGER, reportName TEXT);
CREATE TABLE IF NOT EXISTS SM_BoardScreen (id INTEGER PRIMARY KEY AUTOINCREMENT, screenName TEXT, idboard INTEGER, location TEXT, refreshTime TEXT);
CREATE TABLE IF NOT EXISTS SM_BoardSetting (type TEXT, name TEXT, value TEXT);
CREATE TABLE IF NOT EXISTS EAP_TopApp (appID TEXT, appKey TEXT, appName TEXT, appDesc TEXT);
CREATE TABLE IF NOT EXISTS EAP_TopAppAuth (appID TEXT, queryId TEXT, isHidden INTEGER);
