-- 037 settings (J128-J136): system options, custom logos (system data source), task check functions (CALVERIXCenter)
CREATE TABLE IF NOT EXISTS eap_SystemOption (cName TEXT, cValue TEXT);
CREATE TABLE IF NOT EXISTS eap_CustomLogo (id INTEGER PRIMARY KEY AUTOINCREMENT, cAcc_Num TEXT, browserTitle TEXT, logo TEXT, imgUrl TEXT, logoLink TEXT, isCustom INTEGER);
CREATE TABLE IF NOT EXISTS EAP_TaskCheckFunction (FunctionCode TEXT, TaskCheckServiceName TEXT);
