-- 促销（029/030）：促销单及其明细
CREATE TABLE IF NOT EXISTS PR_SalesPromotion (id INTEGER PRIMARY KEY, code TEXT, name TEXT, ts BLOB, VoucherDate TEXT, EffectDate TEXT, Auditor TEXT, AuditedDate TEXT, BeginDate TEXT, EndDate TEXT, Week TEXT, PromotionTitle TEXT, PromotionDetails TEXT, PromotionDesc TEXT, MemberType TEXT, printCount INTEGER, PromotionType TEXT, VoucherState TEXT, IsCarriedForwardOut INTEGER, IsPRBatch INTEGER,
  PromotionObject TEXT, MeetCondition TEXT, TrussCondition TEXT, CashBackWay TEXT, ismemberintegral INTEGER, AboveDiscountEffect NUMERIC, IsMultipleGift INTEGER, giftitem NUMERIC, amountMeet NUMERIC, quantityMeet NUMERIC,
  PromotionStore TEXT, PromotionCustomer TEXT, IsUseIntegralAndCash INTEGER, IsUseStorage INTEGER, IsMeetCondition INTEGER, PromotionProperty TEXT, IsCarriedForwardIn INTEGER, IsModifiedCode INTEGER,
  CreatedTime TEXT, idmarketingOrgan INTEGER, IsOriginalPrice INTEGER, UseQuantity NUMERIC DEFAULT 0, Memo TEXT, MadeDate TEXT, Maker TEXT, MakerId TEXT, AuditorId TEXT, BeginTime TEXT, EndTime TEXT,
  IsMonday INTEGER, IsTuesday INTEGER, IsWednesday INTEGER, IsThursday INTEGER, IsFriday INTEGER, IsSaturday INTEGER, IsSunday INTEGER, DiscountWay TEXT, OverallDiscountRate NUMERIC, IsMemberDiscount INTEGER, BasePrice TEXT);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_b (id INTEGER PRIMARY KEY, idSalesPromotionDTO INTEGER, idinventory INTEGER, DiscountRate NUMERIC, PromotionDesc TEXT,
  idunit INTEGER, TrussQuantity NUMERIC, quantitymeet NUMERIC, IdInventoryClass INTEGER, Corpbrand TEXT, giftitem NUMERIC, Batch TEXT, DueDate TEXT, DueDays INTEGER, DueDaysRate NUMERIC,
  DiscountAmount NUMERIC, DiscountPrice NUMERIC, PieceMeet NUMERIC, AmountMeet NUMERIC, RetailPrice NUMERIC, MemberPrice NUMERIC, LimitedSaleQuantity NUMERIC, DayLimitedSaleQuantity NUMERIC, RestrictionQuantity NUMERIC);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Subs (id INTEGER PRIMARY KEY, idSalesPromotionDTO INTEGER, idinventory INTEGER, idunit INTEGER, retailprice NUMERIC, Batch TEXT, DueDate TEXT, DueDays INTEGER, DueDaysRate NUMERIC,
  PieceMeet NUMERIC, QuantityMeet NUMERIC, AmountMeet NUMERIC, LimitedGiftQuantity NUMERIC, DayLimitedGiftQuantity NUMERIC, AdditionalPrice NUMERIC, DiscountRate NUMERIC, DiscountAmount NUMERIC, PromotionDesc TEXT);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Mult (id INTEGER PRIMARY KEY, idSalesPromotionDetailDTO INTEGER, idinventory INTEGER, idunit INTEGER, retailprice NUMERIC, Batch TEXT, DueDate TEXT, DueDays INTEGER, DueDaysRate NUMERIC,
  idSalesPromotionDTO INTEGER, LimitedGiftQuantity NUMERIC, DayLimitedGiftQuantity NUMERIC, AdditionalPrice NUMERIC, DiscountRate NUMERIC, DiscountAmount NUMERIC, CorpBrand TEXT, Inid TEXT, IdinventoryClass INTEGER, InventoryBarCode TEXT);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Store (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idstore INTEGER, idDepartment INTEGER, idDistrict INTEGER);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_MemberType (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idmemberType INTEGER);
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_Customer (id INTEGER PRIMARY KEY, code TEXT, idSalesPromotionDTO INTEGER, idCustomer INTEGER, idCustomerClass INTEGER, idDepartment INTEGER, idDistrict INTEGER, idPerson INTEGER);
-- 已被订单调用的促销（030 IsOrderCalled）：调用促销的单据表及其促销编码、促销类型字段
CREATE TABLE IF NOT EXISTS PR_SALEPROMOTION_ORDERCALLED (OrderCalledTableName TEXT, OrderCalledPromotionCodeField TEXT, OrderCalledPromotionTypeField TEXT);
-- 促销取数联到的存货、往来单位档案及其上级关系（030）
CREATE TABLE IF NOT EXISTS AA_InventoryClass (id INTEGER PRIMARY KEY, code TEXT, name TEXT, inId TEXT, disabled INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS AA_ParentPartnerClass (idparent INTEGER, idSon INTEGER);
CREATE TABLE IF NOT EXISTS AA_ParentDepartment (idparent INTEGER, idSon INTEGER);
CREATE TABLE IF NOT EXISTS AA_ParentDistrict (idparent INTEGER, idSon INTEGER);
CREATE TABLE IF NOT EXISTS AA_ParentInventoryClass (idparent INTEGER, idSon INTEGER);
-- 促销限量的使用记录（030 RetailPromotionBp：赠品记一行，已赠数量按门店、存货、促销合计）；促销按存货读批号、保质期管理（030 GetInventoryDTOList 的 AA_InventoryEntity：账套的存货）
CREATE TABLE IF NOT EXISTS PR_SalesPromotion_LimitSale (SaleQuantity NUMERIC, idstore INTEGER, idinventory INTEGER, idSalesPromotionDTO INTEGER, idSalesPromotionDetailDTO INTEGER, createdtime TEXT, promotiontype INTEGER);
CREATE VIEW IF NOT EXISTS AA_InventoryEntity AS SELECT id, isbatch AS IsBatch, isQualityPeriod AS IsQualityPeriod FROM AA_Inventory;
