-- 037 settings (J128-J136): system options, custom logos (system data source); task check functions, industry charts of accounts (CALVERIXCenter)
CREATE TABLE IF NOT EXISTS eap_SystemOption (cName TEXT, cValue TEXT);
CREATE TABLE IF NOT EXISTS eap_CustomLogo (id INTEGER PRIMARY KEY AUTOINCREMENT, cAcc_Num TEXT, browserTitle TEXT, logo TEXT, imgUrl TEXT, logoLink TEXT, isCustom INTEGER);
CREATE TABLE IF NOT EXISTS EAP_TaskCheckFunction (FunctionCode TEXT, TaskCheckServiceName TEXT);
CREATE TABLE IF NOT EXISTS Eap_IndustrySubjectClass (IDIndustryType TEXT, Code TEXT, Name TEXT);
CREATE TABLE IF NOT EXISTS Eap_IndustrySubject (IDIndustryType TEXT, ClassCode TEXT, Code TEXT, Name TEXT);
