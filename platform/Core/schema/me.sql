-- ME (member module, 025-027): enumerations, account options, members, points, stored value, upgrades
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT, Custom INTEGER, IsDeleted INTEGER DEFAULT 0, CustomUse INTEGER DEFAULT 0, Position INTEGER, IsExtend INTEGER, DefaultValue TEXT, Remark TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberNew (id INTEGER, code TEXT, name TEXT, cardcode TEXT, cardprintdate TEXT, idmembertype INTEGER, memberstate TEXT, totalamount NUMERIC, mobilephone TEXT, idperson INTEGER, idpartner INTEGER, effectivedate TEXT, expirationdate TEXT, uid INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Member_Integral (idmember INTEGER, balanceintegral NUMERIC, totalintegral NUMERIC, openintegral NUMERIC);
-- the member as the code reads it: the archive with its points
CREATE TABLE IF NOT EXISTS AA_DR_Member_Storage (idmember INTEGER, balancestorage NUMERIC, balanceinteforstorage NUMERIC, balanceTotalStorage NUMERIC, totalstorage NUMERIC);
CREATE VIEW IF NOT EXISTS AA_DR_Member AS SELECT m.*, i.balanceintegral, i.totalintegral, i.openintegral, s.balancestorage, s.balanceinteforstorage, s.balanceTotalStorage, s.totalstorage FROM AA_DR_MemberNew m LEFT JOIN AA_DR_Member_Integral i ON i.idmember = m.id LEFT JOIN AA_DR_Member_Storage s ON s.idmember = m.id;
CREATE TABLE IF NOT EXISTS ME_MemberUpgrade (id INTEGER PRIMARY KEY, code TEXT, name TEXT, idmember INTEGER, idnewmembertype INTEGER, idhandperson TEXT, handperson TEXT, upgradetype TEXT, memberts TEXT, newcardcode TEXT, newcode TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberUpgradeRecord (id INTEGER PRIMARY KEY, handperson TEXT, idhandperson TEXT, newcardcode TEXT, newcode TEXT, upgradetype TEXT, oldcardcode TEXT, oldcode TEXT, idmember INTEGER, idnewmembertype INTEGER, idoldmembertype INTEGER, upgradedate TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralForGift (id INTEGER, code TEXT, idmember INTEGER, idmembertype INTEGER, voucherdate TEXT, maker TEXT, thistotalintegral NUMERIC, autooutstock INTEGER, outstockstate TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralForGift_b (id INTEGER, idIntegralForGiftDTO INTEGER, idinventory INTEGER, idwarehouse INTEGER, quantity NUMERIC, needtotalintegral NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralForStorage (id INTEGER, code TEXT, voucherdate TEXT, maker TEXT, auditor TEXT, poststate TEXT, idstore INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralForStorage_b (id INTEGER, idIntegralForStorageDTO INTEGER, idmember INTEGER, forstorageintegral NUMERIC, forstorageamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberType (id INTEGER, code TEXT, name TEXT, isintegral INTEGER, isdiscount INTEGER, isstorage INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberType_IntegralForStorageRule (id INTEGER, idMemberTypeDTO INTEGER, fullintegral NUMERIC, inteforstorageamount NUMERIC, effectivedate TEXT, expirationdate TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberUpgradeSetting (id INTEGER, code TEXT, name TEXT, idbeforeMemType INTEGER, idafterMemType INTEGER, upgradecondition NUMERIC, LowestTotalConsumAmount NUMERIC, LowestStorageAmount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage (id INTEGER, code TEXT, voucherdate TEXT, idmember INTEGER, idstore INTEGER, idmarketingOrgan INTEGER, storageamount NUMERIC, poststate TEXT, voucherstate TEXT, reconciliationstatus TEXT, datasource TEXT, externalcode TEXT, maker TEXT, makerid TEXT, poscode TEXT, shiftvouchercode TEXT, dayvouchercode TEXT, ts TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorageDetail_b (id INTEGER, idMemberStorageDTO INTEGER, idmember INTEGER, thisstorageamount NUMERIC, thispresentamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage_MutiSettle (id INTEGER, idMemberStorageDTO INTEGER, idsettleStyle INTEGER, idbankAccount INTEGER, storageamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_Integral_Lock (id INTEGER, code TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralAdjust (id INTEGER, code TEXT, idmember INTEGER, adjustintegral NUMERIC, adjustreason TEXT, adjustdate TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberIntegralDetails (id INTEGER PRIMARY KEY, idmember INTEGER, integral NUMERIC, integraltype TEXT, integralchangereason TEXT, maker TEXT, makerid TEXT, createdate TEXT, vouchercode TEXT, ts TEXT, updatedBy TEXT, idmarketingOrgan INTEGER, uid INTEGER, integralstate TEXT, sysGuid TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage_Logs (ExternalCode TEXT, logtiming TEXT, recorddate TEXT, storageamount NUMERIC, integralmember TEXT, integral NUMERIC, maker TEXT, details TEXT);
CREATE TABLE IF NOT EXISTS RE_TaskLock (lockKey TEXT, value TEXT, createdtime TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralClear (id INTEGER PRIMARY KEY, idmember INTEGER, clearreason TEXT, integralbalancecleardate NUMERIC, clearintegral NUMERIC, useintegralcurdate NUMERIC, handperson TEXT, idhandperson TEXT, updatedBy TEXT, opratedate TEXT, cleardate TEXT, ts TEXT);
-- project stored value (ME27): service projects, their inventories, the sales customer, settle styles
CREATE TABLE IF NOT EXISTS AA_ServiceProject (id INTEGER, code TEXT, name TEXT, idinventory INTEGER, isintegral INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_Inventory (id INTEGER, code TEXT, name TEXT, islaborcost INTEGER, idunit INTEGER, idUnitByRetail INTEGER, idTaxRate TEXT, ts TEXT, idinventoryclass INTEGER, productInfo TEXT, idUnitBySale INTEGER, isbatch INTEGER DEFAULT 0, disabled INTEGER DEFAULT 0, Userfreeitem0 INTEGER DEFAULT 0, Userfreeitem1 INTEGER DEFAULT 0, Userfreeitem2 INTEGER DEFAULT 0, Userfreeitem3 INTEGER DEFAULT 0, Userfreeitem4 INTEGER DEFAULT 0, Userfreeitem5 INTEGER DEFAULT 0, Userfreeitem6 INTEGER DEFAULT 0, Userfreeitem7 INTEGER DEFAULT 0, Userfreeitem8 INTEGER DEFAULT 0, Userfreeitem9 INTEGER DEFAULT 0, IsUseSettlePieceWage INTEGER DEFAULT 0, Specification TEXT, idDriverPieceUnit TEXT, idUnitByStock INTEGER);
CREATE TABLE IF NOT EXISTS AA_MarketingOrgan (id INTEGER, code TEXT, name TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_SettleStyle (id INTEGER, code TEXT, name TEXT, idbankAccount INTEGER, disabled INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_InventoryPrice (idinventory INTEGER, idunit INTEGER, retailPriceNew NUMERIC);
CREATE TABLE IF NOT EXISTS AA_StoreInventoryPrice (idinventory INTEGER, idstore INTEGER, idunit INTEGER, StoreRetailPrice NUMERIC);
CREATE TABLE IF NOT EXISTS ME_ProjectStorage (id INTEGER, code TEXT, voucherdate TEXT, idmember INTEGER, idstore INTEGER, idcustomer INTEGER, storageamount NUMERIC, points NUMERIC, maker TEXT, datasource TEXT, auditeddate TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_ProjectStorage_b (id INTEGER, idProjectStorageVoucherDTO INTEGER, idserviceproject INTEGER, quantity NUMERIC, amount NUMERIC, retailprice NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_ProjectStorage_MutiSettle (id INTEGER, idProjectStorageVoucherDTO INTEGER, idsettleStyle INTEGER, storageamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_ProjectStorage_Logs (ExternalCode TEXT, logAction TEXT, recorddate TEXT, storageamount NUMERIC, VoucherCode TEXT, maker TEXT, details TEXT);
CREATE TABLE IF NOT EXISTS aa_busitype (id INTEGER, code TEXT, name TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberProjectStorage_TimesCard (id INTEGER, idmember INTEGER, idserviceproject INTEGER, buytimes NUMERIC, balancetimes NUMERIC, projectamount NUMERIC, balanceamount NUMERIC, expirationdate TEXT, ts TEXT);
