-- 销售（他模块的单据，这里只读）：销货单、销售发票按编码（030 促销的引用单据），销售订单、销货单及明细（059 TMS 来源单据），销货单是否期初单据（049 结转后的物流安排单来源），销售费用分摊单的明细（022 费用分摊执行）；单据的打印次数（009）
CREATE TABLE IF NOT EXISTS SA_SaleOrder (id INTEGER, code TEXT, idbusinesstype INTEGER, ts TEXT, PrintCount INTEGER);
CREATE TABLE IF NOT EXISTS SA_SaleOrder_b (id INTEGER, idSaleOrderDTO INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS SA_SaleDelivery (id INTEGER, code TEXT, idbusinesstype INTEGER, isBeforeSystemInuse INTEGER, ts TEXT, PrintCount INTEGER);
CREATE TABLE IF NOT EXISTS SA_SaleDelivery_b (id INTEGER, idSaleDeliveryDTO INTEGER, saleOrderCode TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS SA_SaleInvoice (id INTEGER, code TEXT, PrintCount INTEGER);
CREATE TABLE IF NOT EXISTS SA_SaleExpenseAllocationDetail (idSaleExpenseAllocationDTO INTEGER, SourceVoucherDate TEXT);
CREATE TABLE IF NOT EXISTS SA_SaleExpenseAllocationExpenseDetail (idSaleExpenseAllocationDTO INTEGER, idexpensevoucherdetail INTEGER);
