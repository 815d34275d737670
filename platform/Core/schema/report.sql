-- 报表定义（016 报表查询对话框、AjaxReportHelp）, 账套数据源: 报表(名称、是否直接进入报表)，报表方案(查询方案 idSearchPlan 为空的是系统方案，DisplayStyle 为查询方案的列头显示样式)，
-- 方案的栏目(idparent 相同的为合并列，canMatrix 为可横排的栏目)，查询方案的表头二次过滤项
CREATE TABLE IF NOT EXISTS eap_reporttemplate (id INTEGER PRIMARY KEY, name TEXT, IsDirectSearch INTEGER);
CREATE TABLE IF NOT EXISTS eap_reportsolution (id INTEGER PRIMARY KEY, ideap_reporttemplate INTEGER, idSearchPlan INTEGER, DisplayStyle INTEGER);
CREATE TABLE IF NOT EXISTS eap_reporttablecol (id INTEGER PRIMARY KEY, ideap_reportsolution INTEGER, fieldName TEXT, title TEXT, OriginalTitle TEXT, idparent TEXT, ShowIndex INTEGER, canDisplay INTEGER, canMatrix INTEGER);
CREATE TABLE IF NOT EXISTS EAP_ReportFilterItem (ItemID INTEGER PRIMARY KEY, idSearchPlan INTEGER, ReportName TEXT, IdUser TEXT, FilterItemID TEXT, FieldName TEXT, DisplayName TEXT, Display INTEGER, MustDisplay INTEGER, ShowIndex INTEGER, ColumnID TEXT, ColumnName TEXT, Width INTEGER);
