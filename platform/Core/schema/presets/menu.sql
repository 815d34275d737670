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
