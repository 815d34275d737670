-- ME (member module, 025-027): enumerations, account options, members, points, stored value, upgrades
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Member (id INTEGER, code TEXT, name TEXT, cardcode TEXT, idmembertype INTEGER, memberstate TEXT, balanceintegral NUMERIC, totalintegral NUMERIC, totalamount NUMERIC, mobilephone TEXT, idperson INTEGER, idpartner INTEGER, effectivedate TEXT, expirationdate TEXT, uid INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberType (id INTEGER, code TEXT, name TEXT, isintegral INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberUpgradeSetting (id INTEGER, code TEXT, name TEXT, idbeforeMemType INTEGER, idafterMemType INTEGER, upgradecondition NUMERIC, LowestTotalConsumAmount NUMERIC, LowestStorageAmount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage (id INTEGER, code TEXT, voucherdate TEXT, idmember INTEGER, idstore INTEGER, idmarketingOrgan INTEGER, storageamount NUMERIC, poststate TEXT, voucherstate TEXT, reconciliationstatus TEXT, datasource TEXT, externalcode TEXT, maker TEXT, makerid TEXT, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorageDetail_b (id INTEGER, idMemberStorageDTO INTEGER, idmember INTEGER, thisstorageamount NUMERIC, thispresentamount NUMERIC, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberStorage_MutiSettle (id INTEGER, idMemberStorageDTO INTEGER, idsettleStyle INTEGER, idbankAccount INTEGER, storageamount NUMERIC, ts TEXT);
