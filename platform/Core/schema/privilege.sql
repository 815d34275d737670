-- 行权限（IHoldRowAuthService）: 为用户存下的档案行；一个档案（ArchivesID 如 96 职员, DTOName 如 PersonDTO）下没有行的用户不受控制。
-- 功能权限在 EAP_FunctionAuth / EAP_HoldFunctionAuth（formreport.sql），功能的互斥编码在 EAP_FunctionList（mutex.sql）。
CREATE TABLE IF NOT EXISTS EAP_HoldRowAuth (id INTEGER PRIMARY KEY, idactor TEXT, ArchivesID TEXT, DTOName TEXT, RowObjectId TEXT);
