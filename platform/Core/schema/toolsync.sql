-- 同步工具 (folders 041, 042): an account's periods and voucher types the tool's voucher page reads.
CREATE TABLE IF NOT EXISTS SM_Period (id INTEGER, code TEXT, name TEXT, currentyear INTEGER, currentperiod INTEGER, begindate TEXT, enddate TEXT, FiTerminalState INTEGER, BizTerminalState INTEGER, isadjustment INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DocType (id INTEGER, code TEXT, name TEXT, docword TEXT);
-- 同步工具取数、新增的基础档案：计量单位组、现金流量项目及其分类、自定义档案的结构（条目在 eap_<档案名>）
CREATE TABLE IF NOT EXISTS AA_UnitGroup (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_CashFlowItemClass (id INTEGER, code TEXT, name TEXT, idparent INTEGER, IsEndNode INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_CashFlowItem (id INTEGER, code TEXT, name TEXT, idcashFlowItemClass INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS eap_userdefinearticledict (id INTEGER, code TEXT, name TEXT, idStructType TEXT, ts TEXT);
-- 同步工具取数、新增的扩展辅助项（按编码找目标的同码行；046 的报表关键字、023 的费用档案参照按 id 取 name）：收发类别、货位、费用项目、收支项目、单据用途、往来单位分类、项目分类
CREATE TABLE IF NOT EXISTS AA_RdStyle (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, idparent INTEGER);
CREATE TABLE IF NOT EXISTS AA_InventoryLocation (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, idparent INTEGER);
CREATE TABLE IF NOT EXISTS AA_ExpenseItem (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, idparent INTEGER);
CREATE TABLE IF NOT EXISTS AA_Income (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, idparent INTEGER);
CREATE TABLE IF NOT EXISTS AA_DocumentsUsage (id INTEGER, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS AA_PartnerClass (id INTEGER, code TEXT, name TEXT, inId TEXT, disabled INTEGER DEFAULT 0, idMarketingOrgan INTEGER, idparent INTEGER);
CREATE TABLE IF NOT EXISTS AA_ProjectClass (id INTEGER, code TEXT, name TEXT, idparent INTEGER);
