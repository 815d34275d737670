-- 现存量（048 的批号自动分配读批号；026 IntegralForGiftSettingBP、零售可用量检查读数量）
CREATE TABLE IF NOT EXISTS ST_CurrentStock (id INTEGER, idinventory INTEGER, idwarehouse INTEGER, idmarketingOrgan INTEGER, batch TEXT, baseQuantity REAL);
-- 出入库单及明细（他模块的单据，这里只读：059 TMS 来源单据，049 结转后的物流安排单来源的单据类型）
CREATE TABLE IF NOT EXISTS ST_RDRecord (id INTEGER, idbusitype INTEGER, idvouchertype INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS ST_RDRecord_b (id INTEGER, idRDRecordDTO INTEGER, saleOrderCode TEXT, ts TEXT);
