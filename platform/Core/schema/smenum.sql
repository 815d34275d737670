-- custom enumerations (037 EnumListController through EnumService)
CREATE TABLE IF NOT EXISTS eap_enumdef (id TEXT, name TEXT, title TEXT, custom INTEGER, customUser INTEGER);
