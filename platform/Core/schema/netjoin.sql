-- 008: the cloud side's registry of reported servers (one row per enterprise)
CREATE TABLE IF NOT EXISTS AA_Project (id TEXT, Name TEXT, Code TEXT, disabled INTEGER, idclass TEXT, madeDate TEXT, updated TEXT, Host TEXT, Port TEXT,
  LoginUrl TEXT, ConnectedUrl TEXT, TplusVersion TEXT, TplusVersionNo TEXT, ProductVersion TEXT, idMarketingOrgan TEXT, updatedBy TEXT);
