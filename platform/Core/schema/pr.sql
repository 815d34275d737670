-- 促销（029/030）：促销单及其明细
CREATE TABLE IF NOT EXISTS PR_SalesPromotion (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts TEXT, VoucherDate TEXT, EffectDate TEXT, Auditor TEXT, AuditedDate TEXT, BeginDate TEXT, EndDate TEXT, Week TEXT, PromotionTitle TEXT, PromotionDetails TEXT, PromotionDesc TEXT, MemberType TEXT, printCount INTEGER, PromotionType TEXT, VoucherState TEXT, IsCarriedForwardOut INTEGER, IsPRBatch INTEGER);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_b (id INTEGER PRIMARY KEY, idSalesPromotionDTO INTEGER, idinventory INTEGER, DiscountRate NUMERIC, PromotionDesc TEXT);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Store (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idstore INTEGER, idDepartment INTEGER, idDistrict INTEGER);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_MemberType (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idmemberType INTEGER);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Customer (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idCustomer INTEGER, idCustomerClass INTEGER, idDepartment INTEGER, idDistrict INTEGER, idPerson INTEGER);
