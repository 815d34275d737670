-- 工资与仓储物流工资（028、055-059）的选项：手机工资条查询无需密码（MBWageQueryConfig 56193），工资条、物流工资只查已审单据（01）
INSERT INTO eap_accInformation (name, value, SysID) SELECT 'MBWageQueryConfig', '56193', 'WA' WHERE NOT EXISTS (SELECT 1 FROM eap_accInformation WHERE name = 'MBWageQueryConfig');
INSERT INTO eap_accInformation (name, value, SysID) SELECT 'WA_MBWageQueryType', '01', 'WA' WHERE NOT EXISTS (SELECT 1 FROM eap_accInformation WHERE name = 'WA_MBWageQueryType');
INSERT INTO eap_accInformation (name, value, SysID) SELECT 'WL_MBWageQueryType', '01', 'WA' WHERE NOT EXISTS (SELECT 1 FROM eap_accInformation WHERE name = 'WL_MBWageQueryType');
-- 计件与物流工资单据的枚举项（单据状态、数据来源见 me.sql）；已发放 56371 是工资条、物流工资查询比较的 id
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94001', 'PW_IsGiveOut', '01', '未发放' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PW_IsGiveOut' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '56371', 'PW_IsGiveOut', '02', '已发放' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PW_IsGiveOut' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94011', 'WL_PieceType', '01', '按件' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_PieceType' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94021', 'PriceWageType', '01', '计件工资' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PriceWageType' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94032', 'PieceWorkRoleType', '02', '物流' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'PieceWorkRoleType' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94041', 'WL_DataFrom', '01', 'TMS' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_DataFrom' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94042', 'WL_DataFrom', '02', '手工' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_DataFrom' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94051', 'WL_LogisticsStatus', '01', '已签收' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_LogisticsStatus' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94052', 'WL_LogisticsStatus', '02', '部分签收' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_LogisticsStatus' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94053', 'WL_LogisticsStatus', '03', '下次继续配送' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_LogisticsStatus' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94054', 'WL_LogisticsStatus', '04', '拒付' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_LogisticsStatus' AND code = '04');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94055', 'WL_LogisticsStatus', '05', '退回仓库' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_LogisticsStatus' AND code = '05');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94061', 'DriverPieceUnit', '01', '主计量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DriverPieceUnit' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94062', 'DriverPieceUnit', '02', '销售单位' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DriverPieceUnit' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94063', 'DriverPieceUnit', '03', '库存单位' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DriverPieceUnit' AND code = '03');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94071', 'WL_PieceQuantityType', '01', '签收数量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_PieceQuantityType' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94072', 'WL_PieceQuantityType', '02', '异常签收数量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_PieceQuantityType' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '94073', 'WL_PieceQuantityType', '03', '签收数量+异常签收数量' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WL_PieceQuantityType' AND code = '03');
-- 工资期间（WA_WagePeriod，028 PBCCommon 按登录日期取 yyyymm，名称如会计期间 yyyy.mm）：账套有某年的会计期间，就有该年 12 个月的工资期间（id 94100 起，按年月）
CREATE TRIGGER IF NOT EXISTS WA_WagePeriod_Of_Year AFTER INSERT ON SM_Period BEGIN INSERT INTO eap_enum (id, enumType, code, name) SELECT 94100 + (NEW.currentyear - 2000) * 12 + column1 - 1, 'WA_WagePeriod', printf('%d%02d', NEW.currentyear, column1), printf('%d.%02d', NEW.currentyear, column1) FROM (VALUES (1), (2), (3), (4), (5), (6), (7), (8), (9), (10), (11), (12)) WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'WA_WagePeriod' AND code = printf('%d%02d', NEW.currentyear, column1)); END;
-- 预置工资项：应发合计、实发合计（工资单按其代码求合计，手机工资条的合计项；id 即单据行的列 WI_1、WI_2），类型数值（51526）
INSERT INTO AA_SalaryItem (id, code, name, fieldType, sequenceNumber, salaryClassCode, IsMobileTotalItem, MobileTotalItemIndex, MobileTotalItemShowTitle) SELECT 1, '010150', '应发合计', 51526, 1, '0101', 1, 1, '应发' WHERE NOT EXISTS (SELECT 1 FROM AA_SalaryItem WHERE code = '010150');
INSERT INTO AA_SalaryItem (id, code, name, fieldType, sequenceNumber, salaryClassCode, IsMobileTotalItem, MobileTotalItemIndex, MobileTotalItemShowTitle) SELECT 2, '010195', '实发合计', 51526, 2, '0101', 1, 2, '实发' WHERE NOT EXISTS (SELECT 1 FROM AA_SalaryItem WHERE code = '010195');
-- 工资项的类型（054 FieldTypeEnum：数值 51526、整数 51527、字符 51528）：055 工资汇总表、银行代发表、工资结算明细表按它内连工资项
INSERT INTO eap_EnumItem (id, code, name) SELECT '51526', '01', '数值' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '51526');
INSERT INTO eap_EnumItem (id, code, name) SELECT '51527', '02', '整数' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '51527');
INSERT INTO eap_EnumItem (id, code, name) SELECT '51528', '03', '字符' WHERE NOT EXISTS (SELECT 1 FROM eap_EnumItem WHERE id = '51528');
