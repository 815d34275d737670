-- UA plug-ins (047-050): the tables the option, carry-forward and middleware jobs hit.
CREATE TABLE IF NOT EXISTS LM_DeliverTool (id INTEGER, IsDraftKept INTEGER, idcustomer INTEGER, IdSourceVoucherType INTEGER);
CREATE TABLE IF NOT EXISTS LM_Delivery (id INTEGER, code TEXT, idcustomer INTEGER);
CREATE TABLE IF NOT EXISTS LM_Delivery_b (id INTEGER, idDeliveryDTO INTEGER, IdSourceVoucherType INTEGER, sourceVoucherId INTEGER, sourceVoucherCode TEXT, IsMarkDelivery INTEGER);
CREATE TABLE IF NOT EXISTS LM_DeliverTool_b (id INTEGER, idDeliverTool INTEGER, IdSourceVoucherType INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherTable (ID TEXT, Visible INTEGER, VoucherID INTEGER, Name TEXT, DtoName TEXT, ParentFieldName TEXT, TableType TEXT);
CREATE TABLE IF NOT EXISTS EAP_Template (IsSystem INTEGER, groupname TEXT, voucherInfoname TEXT);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_Retail (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_OrigReturn (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store (id INTEGER, code TEXT, name TEXT, IsEnabledMultiKichenManage INTEGER, cashshieldnum INTEGER, disabled INTEGER DEFAULT 0, StoreType TEXT, Abbreviation TEXT, Shorthand TEXT, Address TEXT, idwarehouse INTEGER, iddepartment INTEGER, idcustomer INTEGER, idsettlementCustomer INTEGER, idmarketingOrgan INTEGER);
CREATE TABLE IF NOT EXISTS AA_Warehouse (id INTEGER, code TEXT, name TEXT, disabled INTEGER DEFAULT 0, hasPosition INTEGER DEFAULT 0, idmarketingOrgan INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_Stall (id INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_StorageSettleStyle (id INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_SettleStyle (id INTEGER, idstoredto INTEGER, idsettlestyle INTEGER, idbankaccount INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_Pos (id INTEGER, isused INTEGER, encryptionstate TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Store_PosEncryption (id INTEGER);
CREATE TABLE IF NOT EXISTS RE_OrderSyncSetting (OrderSource TEXT, Interval INTEGER, OrderStatus INTEGER, RefundOrderStatus INTEGER, IdWarehouse INTEGER, createdtime TEXT);
CREATE TABLE IF NOT EXISTS eap_Voucher (id INTEGER, name TEXT, DtoName TEXT, Title TEXT);
CREATE TABLE IF NOT EXISTS eap_VoucherTableColumn (id INTEGER, VoucherID INTEGER, TableID TEXT, Name TEXT, Title TEXT, FieldName TEXT, FieldType TEXT, DefaultValue TEXT, EnumName TEXT, RefDtoName TEXT, ShowSysField INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherWebControls (Name TEXT, Text TEXT, "Left" INTEGER, "Top" INTEGER, Width INTEGER, Height INTEGER, ControlType TEXT, Parent TEXT, DynPropertyString TEXT, VoucherID INTEGER);
CREATE TABLE IF NOT EXISTS DR_Token (id INTEGER, MallType TEXT);
CREATE TABLE IF NOT EXISTS Member (id TEXT, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberRetail (id TEXT, code TEXT, idMember TEXT, VoucherDate TEXT, ConsumeType TEXT,
    givechangeforstorageamount NUMERIC, integral NUMERIC, steadcashintegral NUMERIC, idmarketingorgan INTEGER, idbusitype TEXT, idstore INTEGER, idperson INTEGER,
    iddepartment INTEGER, storagesettleamount NUMERIC, refundtostorageamount NUMERIC, RetailId INTEGER);
CREATE TABLE IF NOT EXISTS DI_Distribution (id INTEGER, code TEXT, VoucherDate TEXT, VoucherState TEXT);
CREATE TABLE IF NOT EXISTS DI_StockRequest (id INTEGER, code TEXT, VoucherDate TEXT, VoucherState TEXT);
CREATE TABLE IF NOT EXISTS DI_StockSalesReport (id INTEGER, code TEXT, VoucherDate TEXT, VoucherState TEXT);
CREATE TABLE IF NOT EXISTS DI_RRARuleSet_Customer (id INTEGER, CustomerReplenishmentRule TEXT);
CREATE TABLE IF NOT EXISTS DI_RRARuleSet_Store (id INTEGER);
CREATE TABLE IF NOT EXISTS DI_ReplenishmentPriorityLevelLevel (id INTEGER);
CREATE TABLE IF NOT EXISTS DI_RRAOption (id INTEGER);
CREATE TABLE IF NOT EXISTS DI_RRARuleObj (id INTEGER, updated TEXT, idEnum INTEGER, name TEXT, ruleTypeID INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherControls (id INTEGER, Name TEXT, voucherid TEXT, FieldName TEXT, Title TEXT, AddReadOnly INTEGER, EditReadOnly INTEGER, ControlType TEXT, DefaultValue TEXT, Format TEXT, Expression TEXT, MaxLength INTEGER, Precision INTEGER, EnumName TEXT, FieldType TEXT, RefPage TEXT, RefDTOName TEXT, RefShowField TEXT, RefLinkField TEXT, UserCheck TEXT, UserPrompt TEXT, RefDataSource TEXT, ShowSysField TEXT, Visible INTEGER, AutoReDeploy INTEGER, ExpressionTips TEXT, DynPropertyString TEXT);
CREATE TABLE IF NOT EXISTS eap_reporttablecol (fieldName TEXT, canDisplay INTEGER, ideap_reportsolution INTEGER);
CREATE TABLE IF NOT EXISTS DI_RunShopLine_b (idPartner INTEGER, isReportSalesQuantity INTEGER, isReportStockQuantity INTEGER, isOrderedDirect INTEGER);
CREATE TABLE IF NOT EXISTS DI_RunShopLine (id INTEGER, code TEXT, isCurrent INTEGER);
CREATE TABLE IF NOT EXISTS DI_RunShopRecord (id INTEGER, code TEXT);
CREATE TABLE IF NOT EXISTS DI_RunShopTarget (idPartner INTEGER, isReportSalesQuantity INTEGER, isReportStockQuantity INTEGER, isOrderedDirect INTEGER);
-- 报表携带项、单据页签、业务操作（上级操作 ParentID）：模块与选项开关所改的系统标志、标题
CREATE TABLE IF NOT EXISTS eap_reportcarrieditem (id TEXT, ReportName TEXT, ColumnName TEXT, IsSystem INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherTab (ID TEXT, Title TEXT);
CREATE TABLE IF NOT EXISTS EAP_BusOperation (ID INTEGER, Code TEXT, OperationName TEXT, issystem INTEGER, ParentID INTEGER, ToolTip TEXT);
CREATE TABLE IF NOT EXISTS LM_ElecOrderTempletCainiao (id INTEGER, sellermemo TEXT, sellermemoids TEXT);
CREATE TABLE IF NOT EXISTS LM_LMUserDefineMessage (voucher TEXT, code TEXT, name TEXT, issystem INTEGER);
