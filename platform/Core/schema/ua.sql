-- UA plug-ins (047-050): the tables the option, carry-forward and middleware jobs hit.
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT, Custom INTEGER, IsDeleted INTEGER DEFAULT 0, CustomUse INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS LM_DeliverTool (id INTEGER, IsDraftKept INTEGER);
CREATE TABLE IF NOT EXISTS LM_DeliverTool_b (id INTEGER, idDeliverTool INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherTable (ID TEXT, Visible INTEGER);
CREATE TABLE IF NOT EXISTS EAP_Template (IsSystem INTEGER, groupname TEXT, voucherInfoname TEXT);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_Retail (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_OrigReturn (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store (id INTEGER, IsEnabledMultiKichenManage INTEGER, cashshieldnum INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_Stall (id INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_StorageSettleStyle (id INTEGER);
CREATE TABLE IF NOT EXISTS AA_DR_Store_Pos (id INTEGER, isused INTEGER, encryptionstate TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Store_PosEncryption (id INTEGER);
CREATE TABLE IF NOT EXISTS RE_OrderSyncSetting (OrderSource TEXT, Interval INTEGER, OrderStatus INTEGER, RefundOrderStatus INTEGER, IdWarehouse INTEGER, createdtime TEXT);
CREATE TABLE IF NOT EXISTS eap_Voucher (id INTEGER, name TEXT);
CREATE TABLE IF NOT EXISTS eap_VoucherWebControls (Name TEXT, Text TEXT, "Left" INTEGER, "Top" INTEGER, Width INTEGER, Height INTEGER, ControlType TEXT, Parent TEXT, DynPropertyString TEXT, VoucherID INTEGER);
CREATE TABLE IF NOT EXISTS DR_Token (id INTEGER, MallType TEXT);
CREATE TABLE IF NOT EXISTS Member (id TEXT, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberRetail (id TEXT, code TEXT, idMember TEXT, VoucherDate TEXT, ConsumeType TEXT);
