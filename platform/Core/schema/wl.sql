-- 仓储物流工资（056-059）：物流计件数据
CREATE TABLE IF NOT EXISTS WL_LogisticsPieceWageSettle_Data (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, IdCustomer INTEGER, IdDistrict INTEGER);
