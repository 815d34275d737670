-- custom enumerations (037 EnumListController through EnumService)
CREATE TABLE IF NOT EXISTS eap_enumdef (id TEXT, name TEXT, title TEXT, custom INTEGER, customUser INTEGER);
-- the free items (freeitem0..9) a free-item enumeration (enumfreeitem1 ...) holds the values of (037 EnumListController through IVoucherDesignService)
CREATE TABLE IF NOT EXISTS eap_FreeItem (name TEXT, title TEXT, MaxLength INTEGER);
