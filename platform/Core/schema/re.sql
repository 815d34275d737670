-- 零售（034）：零售单、零售结算单及其明细
CREATE TABLE IF NOT EXISTS RE_Retail (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, idmember INTEGER, idstore INTEGER, voucherdate TEXT, POSCode TEXT, idbusitype INTEGER, idmarketingOrgan INTEGER, IsNotlimited TEXT,
    ReFoundForStorage NUMERIC);
-- a retail's payments from the member's stored value (the member storage sum reads them)
CREATE TABLE IF NOT EXISTS RE_Retail_Storage (id INTEGER, idretailDTO INTEGER, idmember INTEGER, amount NUMERIC);
CREATE TABLE IF NOT EXISTS RE_RetailSettle (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, VoucherDate TEXT, ReceivingMaturity TEXT, WipeChange NUMERIC, DeductionRate NUMERIC, TotalSettleAmount NUMERIC, TotalAmount NUMERIC, TotalTaxAmount NUMERIC, TotalSettleTax NUMERIC, TotalSettleTaxAmount NUMERIC, idsettleCustomer INTEGER, idcustomer INTEGER, Idproject INTEGER);
CREATE TABLE IF NOT EXISTS RE_RetailSettle_b (id INTEGER PRIMARY KEY, idRetailSettleDTO INTEGER, IsSource INTEGER, TaxAmount NUMERIC, Amount NUMERIC, SettleAmount NUMERIC, SettleTax NUMERIC, SettleTaxAmount NUMERIC, WipeChange NUMERIC, TotalSettleAmount NUMERIC, DeductionRate NUMERIC, Idproject INTEGER, CreatedTime TEXT);
-- 付款码的结算方式规则（026 ProjectStorageBP、SaveMemberStorageForNewRetail 扫码付款）；零售收款核对过的会员储值单（026 MemberStorageBP）
CREATE TABLE IF NOT EXISTS RE_PayCode2SettleRule (SettleStyleCode TEXT, PatternMode TEXT);
CREATE TABLE IF NOT EXISTS RE_ReceiveByRetailMemberStorage (voucherid INTEGER, iduser TEXT, vouchername TEXT);
