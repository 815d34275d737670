-- 单据状态、数据来源：会员零售（025-036）、计件与物流工资（028、055-059）共读的一套
INSERT INTO eap_enum (id, enumType, code, name) SELECT '181', 'VoucherState', '00', '未审' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '00');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '189', 'VoucherState', '01', '已审' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '01');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '190', 'VoucherState', '02', '生效' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'VoucherState' AND code = '02');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93016', 'DataSource', '16', '微生活' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DataSource' AND code = '16');
INSERT INTO eap_enum (id, enumType, code, name) SELECT '93017', 'DataSource', '17', '手工录入' WHERE NOT EXISTS (SELECT 1 FROM eap_enum WHERE enumType = 'DataSource' AND code = '17');
