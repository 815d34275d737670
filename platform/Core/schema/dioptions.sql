-- 分销（048）的选项与功能启用所改的表：报表中心（上级、系统标志）、单据设计树与任务上报表单的系统标志
CREATE TABLE IF NOT EXISTS rt_reportcenter (id INTEGER, code TEXT, name TEXT, IsSystem INTEGER, idparent INTEGER);
CREATE TABLE IF NOT EXISTS eap_voucherdesigntree (id INTEGER, VoucherInfoID TEXT, name TEXT, isSystem INTEGER);
CREATE TABLE IF NOT EXISTS Eap_WorkPlanForm_Default (id INTEGER, code TEXT, name TEXT, SolutionName TEXT);
-- 智能补货的名称（可编辑表格的列标题、业务操作的用户提示）、移动要货应用的位置
CREATE TABLE IF NOT EXISTS eap_EditTable (ID INTEGER, Name TEXT, DtoName TEXT);
CREATE TABLE IF NOT EXISTS eap_EditTableColumn (TableID INTEGER, Name TEXT, FieldName TEXT, Title TEXT);
CREATE TABLE IF NOT EXISTS EAP_BusOperation_User (Code TEXT, OperationName TEXT, ToolTip TEXT);
CREATE TABLE IF NOT EXISTS EAP_MBApps (appid TEXT, appCode TEXT, apptype INTEGER, treeid INTEGER);
