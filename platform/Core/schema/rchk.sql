-- 经营分析 (folders 032/033): reports, models, members, dimensions, analysis texts, info, user searches and themes, settings, targets.
CREATE TABLE IF NOT EXISTS RCHK_Report (id INTEGER PRIMARY KEY, code TEXT, name TEXT, visible INTEGER, isMain INTEGER, idparent INTEGER, showIndex INTEGER, reportType TEXT, idReportModel INTEGER, idDimension INTEGER, idmembers INTEGER, idmembersForSingleValue TEXT);
CREATE TABLE IF NOT EXISTS RCHK_ReportModel (id INTEGER PRIMARY KEY, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS RCHK_Member (id INTEGER PRIMARY KEY, code TEXT, name TEXT, memberType TEXT, datasource TEXT, content TEXT, isAtomExpression INTEGER, fixedWhereExpression TEXT, tablename TEXT, valueType TEXT);
CREATE TABLE IF NOT EXISTS RCHK_Detail_Member (id INTEGER PRIMARY KEY, idMember INTEGER, idReportModel INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_Dimension (id INTEGER PRIMARY KEY, code TEXT, name TEXT, isValid INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_Detail_Dimension (id INTEGER PRIMARY KEY, idDimension INTEGER, idReportModel INTEGER, visible INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_AnalysisModel (reportName TEXT, showIndex INTEGER, content TEXT, lastContent TEXT, showType TEXT, expressionValue TEXT, memberName TEXT, linkUrl TEXT, linkTitle TEXT, menuCode TEXT, isWarn INTEGER, color TEXT, dimensionCode TEXT, reportModelCode TEXT, iTop INTEGER, orderby TEXT);
CREATE TABLE IF NOT EXISTS RCHK_Info (code TEXT, name TEXT, content TEXT, infoType TEXT, reportName TEXT);
CREATE TABLE IF NOT EXISTS RCHK_SearchItem (Type INTEGER, Range TEXT, Selector TEXT, Updated TEXT, UpdatedBy TEXT, IsTop INTEGER, IdReport INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_Theme (Theme INTEGER, UpdatedBy TEXT, Updated TEXT, CreatedTime TEXT, IdReport INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_Setting (settingType TEXT, settingID INTEGER, settingCode TEXT, settingName TEXT, settingItemClassCode TEXT, settingItemClassName TEXT, isSelected INTEGER);
CREATE TABLE IF NOT EXISTS RCHK_TargetManagement (settingType TEXT, idDepartment INTEGER, DepartmentCode TEXT, DepartmentName TEXT, iYear INTEGER, iMonth INTEGER, dValue NUMERIC);
