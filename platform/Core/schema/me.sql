-- ME (member module, 025-027): enumerations, account options, members, points, stored value, upgrades
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT, Custom INTEGER, IsDeleted INTEGER DEFAULT 0, CustomUse INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS AA_DR_MemberNew (id INTEGER, code TEXT, name TEXT, cardcode TEXT, idmembertype INTEGER, memberstate TEXT, totalamount NUMERIC, mobilephone TEXT, idperson INTEGER, idpartner INTEGER, effectivedate TEXT, expirationdate TEXT, uid INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Member_Integral (idmember INTEGER, balanceintegral NUMERIC, totalintegral NUMERIC, openintegral NUMERIC);
-- the member as the code reads it: the archive with its points
CREATE VIEW IF NOT EXISTS AA_DR_Member AS SELECT m.*, i.balanceintegral, i.totalintegral, i.openintegral FROM AA_DR_MemberNew m LEFT JOIN AA_DR_Member_Integral i ON i.idmember = m.id;
CREATE TABLE IF NOT EXISTS ME_MemberUpgrade (id INTEGER PRIMARY KEY, code TEXT, name TEXT, idmember INTEGER, idnewmembertype INTEGER, idhandperson TEXT, handperson TEXT, upgradetype TEXT, memberts TEXT, newcardcode TEXT, newcode TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberUpgradeRecord (id INTEGER PRIMARY KEY, handperson TEXT, idhandperson TEXT, newcardcode TEXT, newcode TEXT, upgradetype TEXT, oldcardcode TEXT, oldcode TEXT, idmember INTEGER, idnewmembertype INTEGER, idoldmembertype INTEGER, upgradedate TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralForGift (id INTEGER, code TEXT, idmember INTEGER, idmembertype INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberType (id INTEGER, code TEXT, name TEXT, isintegral INTEGER, isdiscount INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberUpgradeSetting (id INTEGER, code TEXT, name TEXT, idbeforeMemType INTEGER, idafterMemType INTEGER, upgradecondition NUMERIC, LowestTotalConsumAmount NUMERIC, LowestStorageAmount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage (id INTEGER, code TEXT, voucherdate TEXT, idmember INTEGER, idstore INTEGER, idmarketingOrgan INTEGER, storageamount NUMERIC, poststate TEXT, voucherstate TEXT, reconciliationstatus TEXT, datasource TEXT, externalcode TEXT, maker TEXT, makerid TEXT, poscode TEXT, shiftvouchercode TEXT, dayvouchercode TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorageDetail_b (id INTEGER, idMemberStorageDTO INTEGER, idmember INTEGER, thisstorageamount NUMERIC, thispresentamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage_MutiSettle (id INTEGER, idMemberStorageDTO INTEGER, idsettleStyle INTEGER, idbankAccount INTEGER, storageamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_Integral_Lock (id INTEGER, code TEXT);
CREATE TABLE IF NOT EXISTS ME_IntegralAdjust (id INTEGER, code TEXT, idmember INTEGER, adjustintegral NUMERIC, adjustreason TEXT, adjustdate TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberIntegralDetails (id INTEGER, idmember INTEGER, integral NUMERIC, integraltype TEXT, integralchangereason TEXT, maker TEXT, makerid TEXT, createdate TEXT, vouchercode TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage_Logs (ExternalCode TEXT, logtiming TEXT, recorddate TEXT, storageamount NUMERIC, integralmember TEXT, integral NUMERIC, maker TEXT, details TEXT);
