-- 功能互斥（006/007）: 功能使用日志、功能列表、互斥内容、任务锁定时间、账套
CREATE TABLE IF NOT EXISTS eap_mutex (id INTEGER PRIMARY KEY AUTOINCREMENT, UseLogID TEXT, UserID TEXT, UserName TEXT, PersonName TEXT, Url TEXT, HostAddress TEXT, HostName TEXT, FunctionName TEXT, State INTEGER, Description TEXT, Acaa_Num INTEGER, FunctionTag TEXT, Version TEXT, TaskID TEXT, ClientType TEXT, BeginTime DATETIME, ModelClassType TEXT, ModelClassType2 TEXT, ServerName TEXT);
CREATE TABLE IF NOT EXISTS EAP_FunctionList (ID TEXT, FunctionCode TEXT, MenuCode TEXT, Description TEXT);
CREATE TABLE IF NOT EXISTS EAP_MutexContent (ID TEXT, FunctionTag TEXT, MutexFunction TEXT, MutexType INTEGER, State INTEGER);
CREATE TABLE IF NOT EXISTS Eap_TaskSetting (Locktime INTEGER);
CREATE TABLE IF NOT EXISTS eap_accInformation (name TEXT, value TEXT, SysID TEXT, OptionType INTEGER, Caption TEXT, idEnablePeriod INTEGER, type TEXT, isvisible INTEGER DEFAULT 1, isenable INTEGER DEFAULT 1);
CREATE TABLE IF NOT EXISTS EAP_Account (cAcc_Num INTEGER, cAcc_Name TEXT, DsName TEXT, cState INTEGER, iYear INTEGER, iDuration INTEGER, cAcc_MasterName TEXT, cacc_type INTEGER, version TEXT, CompanyName TEXT, CompanyTax TEXT, CompanyTaxCatelog TEXT, TaxArea TEXT, VersionNo TEXT, IsUninstall INTEGER, OpenCloudAppState INTEGER, CloudOrganizationID TEXT, AccountID TEXT, IDDBInstance INTEGER);
