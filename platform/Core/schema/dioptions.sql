-- 分销（048）的选项与功能启用所改的表：报表中心（上级、系统标志）、单据设计树与任务上报表单的系统标志
CREATE TABLE IF NOT EXISTS rt_reportcenter (id INTEGER, code TEXT, name TEXT, IsSystem INTEGER, idparent INTEGER);
CREATE TABLE IF NOT EXISTS eap_voucherdesigntree (id INTEGER, VoucherInfoID TEXT, name TEXT, isSystem INTEGER);
CREATE TABLE IF NOT EXISTS Eap_WorkPlanForm_Default (id INTEGER, code TEXT, name TEXT, SolutionName TEXT);
