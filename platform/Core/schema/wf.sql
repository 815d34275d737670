-- 审批流 (folders 020, 021): the design, tasks, logs, in-process markers and options, and the tables they join.
CREATE TABLE IF NOT EXISTS eap_WFSolution (id TEXT, BizCode TEXT, Title TEXT, CreateUserID TEXT, CreateTime TEXT, UpdatedBy TEXT, Updated TEXT);
CREATE TABLE IF NOT EXISTS eap_WFNode (id TEXT, SolutionID TEXT, Title TEXT, NodeType INTEGER, CanFinal INTEGER, MsgRuleID TEXT, MailRuleID TEXT, CreditControl INTEGER, HighestPriceControl INTEGER, LowestPriceControl INTEGER, OutSourcePriceControl INTEGER);
CREATE TABLE IF NOT EXISTS eap_WFRoute (id TEXT, SolutionID TEXT, CurNodeID TEXT, NextNodeID TEXT, ConditionPlanID TEXT);
CREATE TABLE IF NOT EXISTS eap_WFPerformer (id INTEGER, NodeID TEXT, PerformerType INTEGER, PerformerValue TEXT, DepartmentId INTEGER);
CREATE TABLE IF NOT EXISTS eap_WFTask (id INTEGER, BizCode TEXT, EntityID TEXT, EntityCode TEXT, NodeID TEXT, PreNodeID TEXT, UserID TEXT, AuditorType INTEGER, DepartmentId INTEGER, TaskStatus INTEGER, AuditLogID INTEGER, AbandonStatus INTEGER, CreateTime TEXT);
CREATE TABLE IF NOT EXISTS eap_WFAuditLog (id INTEGER, ts INTEGER, updatedBy TEXT, updated TEXT, SolutionID TEXT, BizCode TEXT, EntityID TEXT, EntityCode TEXT, Opinion TEXT, AuditAction INTEGER, AuditorID TEXT, AuditorName TEXT, AuditTime TEXT, IsCurrent INTEGER);
CREATE TABLE IF NOT EXISTS eap_WFInProcess (id INTEGER, BizCode TEXT, EntityID TEXT, EntityCode TEXT);
CREATE TABLE IF NOT EXISTS eap_WFOptionSetting (BizCode TEXT, NodeId TEXT, Name TEXT, Data TEXT);
CREATE TABLE IF NOT EXISTS SM_VoucherType (id INTEGER, code TEXT, name TEXT, ModuleName TEXT, DtoName TEXT, IsNeedWorkFlow INTEGER, IsEnableWFEmail INTEGER, IsCreditControl INTEGER, IsHighestPriceControl INTEGER, IsLowestPriceControl INTEGER, IsOutSourcePriceControl INTEGER, IsNeedAudit INTEGER, VoucherName TEXT, isautocreate INTEGER, serialnolength INTEGER, isCodingVisible INTEGER, datatype INTEGER DEFAULT 1, disabled INTEGER DEFAULT 0, isMessageCenterVisible INTEGER DEFAULT 1, displayOrder INTEGER);
CREATE TABLE IF NOT EXISTS eap_dto (id INTEGER, Name TEXT, TableName TEXT);
CREATE TABLE IF NOT EXISTS eap_DTOProperty (id INTEGER, idDTO INTEGER, Name TEXT, Type TEXT, FromProperty TEXT, ToProperty TEXT, toDtoName TEXT, idToDTO INTEGER);
CREATE TABLE IF NOT EXISTS AA_Person (id INTEGER, code TEXT, name TEXT, position TEXT, iddepartment INTEGER, IsSalesman INTEGER DEFAULT 0, disabled INTEGER DEFAULT 0,
  EnableSalaryPassword INTEGER, SalaryPassword TEXT,
    idMarketingOrgan INTEGER);
CREATE TABLE IF NOT EXISTS AA_Department (id INTEGER, code TEXT, name TEXT, idparent INTEGER, isEndNode INTEGER, disabled INTEGER, idMarketingOrgan INTEGER, iddirector INTEGER);
CREATE TABLE IF NOT EXISTS eap_EnumItem (id TEXT, idEnum INTEGER, code TEXT, name TEXT, IsDeleted INTEGER, CustomUse INTEGER, Position INTEGER);
