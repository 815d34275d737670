-- 计件工资（028）：计件工资结算单
CREATE TABLE IF NOT EXISTS PBC_PieceWageSettle (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, VoucherTypeCode TEXT, WagesYear INTEGER, WagesMonth INTEGER, idDepartment INTEGER, VoucherDate TEXT, VoucherState TEXT, IsGiveOut TEXT, DataSource TEXT, PieceType TEXT, WagesPeriodNew TEXT, Auditor TEXT, Maker TEXT, WageTotal NUMERIC);
