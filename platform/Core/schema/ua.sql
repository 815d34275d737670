-- UA plug-ins (047-050): the tables the option, carry-forward and middleware jobs hit.
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT, Custom INTEGER, IsDeleted INTEGER DEFAULT 0, CustomUse INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS LM_DeliverTool (id INTEGER, IsDraftKept INTEGER);
CREATE TABLE IF NOT EXISTS LM_DeliverTool_b (id INTEGER, idDeliverTool INTEGER);
