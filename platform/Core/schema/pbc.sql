-- 计件工资（028）：计件工资结算单
CREATE TABLE IF NOT EXISTS PBC_PieceWageSettle (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, VoucherTypeCode TEXT, WagesYear INTEGER, WagesMonth INTEGER, idDepartment INTEGER, VoucherDate TEXT, VoucherState TEXT, IsGiveOut TEXT, DataSource TEXT, PieceType TEXT, WagesPeriodNew TEXT, Auditor TEXT, AuditorId TEXT, Maker TEXT, WageTotal NUMERIC);
-- 流水号（057 物流工价设置批量应用的 IdentifyCode）：账套的行从 0 起，只加一次
CREATE TABLE IF NOT EXISTS PBC_SerialNumber (TableName TEXT, ColumnName TEXT, Number INTEGER);
INSERT INTO PBC_SerialNumber (TableName, ColumnName, Number) SELECT 'WL_WarehousingLogisticsPriceSetting', 'IdentifyCode', 0 WHERE NOT EXISTS (SELECT 1 FROM PBC_SerialNumber WHERE TableName = 'WL_WarehousingLogisticsPriceSetting' AND ColumnName = 'IdentifyCode');
