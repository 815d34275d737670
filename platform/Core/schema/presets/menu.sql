-- 菜单：关联页的标题（051 AssociateTemplateBase 按 TUIP.xml 模块的编码 WL10 取名）
INSERT INTO eap_menu (Code, Name) SELECT 'WL10', '司机工资结算单' WHERE NOT EXISTS (SELECT 1 FROM eap_menu WHERE Code = 'WL10');
-- 功能权限：页面前置检查按它查（047 门店页 ME05 按 AA1060，048 备货请求页 ST1030 按 DI15，其明细表 ST4025、汇总表 ST6034、执行情况表 ST7018 按 DI3501、DI3510、DI3530；048 FranchiseOperator 按名取这三个报表的 Read、SendMail、Print、Export）
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'AA1060', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'AA1060' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI15', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI15' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3501', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3501' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3501', 'SendMail', '发送邮件', 2, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3501' AND name = 'SendMail');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3501', 'Print', '打印', 3, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3501' AND name = 'Print');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3501', 'Export', '输出', 4, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3501' AND name = 'Export');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3510', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3510' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3510', 'SendMail', '发送邮件', 2, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3510' AND name = 'SendMail');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3510', 'Print', '打印', 3, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3510' AND name = 'Print');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3510', 'Export', '输出', 4, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3510' AND name = 'Export');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3530', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3530' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3530', 'SendMail', '发送邮件', 2, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3530' AND name = 'SendMail');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3530', 'Print', '打印', 3, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3530' AND name = 'Print');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI3530', 'Export', '输出', 4, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI3530' AND name = 'Export');
-- 功能权限：财务报表模板的权限样板 FIR20（046 FormReportAuth 把这些名字的权限复制到每个模板的菜单上；模板自己的这些权限非系统，可授给用户）
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Read', '查询', 1, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Edit', '编辑', 2, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Edit');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Delete', '删除', 3, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Delete');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Print', '打印', 4, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Print');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Export', '输出', 5, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Export');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'Import', '引入', 6, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'Import');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'SendMail', '发送邮件', 7, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'SendMail');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'FIR20', 'MC', '多公司', 8, 0 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'FIR20' AND name = 'MC');
