CREATE TABLE IF NOT EXISTS eap_ColumnSetWidth (UserId TEXT, ColumnSetKey TEXT, ColumnName TEXT, Width INTEGER);
