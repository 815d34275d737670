-- 账套（037 J103, J104, J112; CALVERIXSystem）: 备份计划（StoreNames: POS 的门店）及其账套、备份到 OSS 的设置与结果、多公司分类及其账套
CREATE TABLE IF NOT EXISTS EAP_BackupPlan (plan_ID TEXT, ShowIndex INTEGER, plan_Name TEXT, scheduleType TEXT, planPeriod TEXT, occursDays TEXT, startday TEXT, starttime TEXT, state INTEGER, isAdmin INTEGER, saveDays INTEGER, StoreNames TEXT);
CREATE TABLE IF NOT EXISTS EAP_BackupPlanAccount (plan_ID TEXT, cAcc_Num INTEGER);
CREATE TABLE IF NOT EXISTS SM_Backup2OssSet (Url TEXT, AccessKeyID TEXT, AccessKeySecret TEXT, BucketID TEXT);
CREATE TABLE IF NOT EXISTS SM_Backup2OssAccSet (CAcc_DispName TEXT, DsName TEXT, Timer TEXT);
CREATE TABLE IF NOT EXISTS SM_Backup2OssRecord (DsName TEXT, BackupTime TEXT, BackupPath TEXT, BackupMsg TEXT);
CREATE TABLE IF NOT EXISTS EAP_MultiCompanyClass (id INTEGER, code TEXT, name TEXT, idParent TEXT, ShowIndex INTEGER, IsStoped INTEGER, CardNo TEXT);
CREATE TABLE IF NOT EXISTS EAP_MultiCompanyClassMap (ClassId INTEGER, AccId TEXT);
-- 037 J098, J102, J106, J107, J112: 备份历史、多公司（母账套及其子公司账套）（CALVERIXSystem）; 新建账套时各功能带出的选项设置（CALVERIXCenter）
CREATE TABLE IF NOT EXISTS EAP_BackupHistory (DsName TEXT, BackupTime TEXT, AccountName TEXT, FileName TEXT, BackupPath TEXT, Operator TEXT, BackupType INTEGER);
CREATE TABLE IF NOT EXISTS EAP_MultiCompany (ParentAccId TEXT, AccId TEXT);
CREATE TABLE IF NOT EXISTS SM_FunctionSetName (FunctionName TEXT, SetName TEXT);
