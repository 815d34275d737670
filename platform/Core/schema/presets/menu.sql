-- 菜单：关联页的标题（051 AssociateTemplateBase 按 TUIP.xml 模块的编码 WL10 取名）
INSERT INTO eap_menu (Code, Name) SELECT 'WL10', '司机工资结算单' WHERE NOT EXISTS (SELECT 1 FROM eap_menu WHERE Code = 'WL10');
-- 功能权限：页面前置检查按它查（047 门店页 ME05 按 AA1060，048 备货请求页 ST1030 按 DI15）
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'AA1060', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'AA1060' AND name = 'Read');
INSERT INTO EAP_FunctionAuth (menucode, name, title, tabindex, issystem) SELECT 'DI15', 'Read', '查询', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM EAP_FunctionAuth WHERE menucode = 'DI15' AND name = 'Read');
