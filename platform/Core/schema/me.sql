-- ME (member module, 025-027): enumerations, account options, members, points, stored value, upgrades
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT);
