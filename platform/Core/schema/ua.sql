-- UA plug-ins (047-050): the tables the option, carry-forward and middleware jobs hit.
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT, Custom INTEGER, IsDeleted INTEGER DEFAULT 0, CustomUse INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS LM_DeliverTool (id INTEGER, IsDraftKept INTEGER);
CREATE TABLE IF NOT EXISTS LM_DeliverTool_b (id INTEGER, idDeliverTool INTEGER);
CREATE TABLE IF NOT EXISTS eap_VoucherTable (ID TEXT, Visible INTEGER);
CREATE TABLE IF NOT EXISTS EAP_Template (IsSystem INTEGER, groupname TEXT, voucherInfoname TEXT);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_Retail (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
CREATE TABLE IF NOT EXISTS RE_POSSearchDesign_OrigReturn (name TEXT, Display INTEGER, ShowInPos INTEGER, ShowInNewPOS INTEGER);
