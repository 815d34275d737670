-- ME (member module, 025-027): enumerations, account options, members, points, stored value, upgrades
CREATE TABLE IF NOT EXISTS eap_enum (id TEXT, enumType TEXT, code TEXT, name TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_Member (id INTEGER, code TEXT, name TEXT, cardcode TEXT, idmembertype INTEGER, memberstate TEXT, balanceintegral NUMERIC, totalintegral NUMERIC, totalamount NUMERIC, mobilephone TEXT, idperson INTEGER, idpartner INTEGER, effectivedate TEXT, expirationdate TEXT, uid INTEGER DEFAULT 0, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DR_MemberType (id INTEGER, code TEXT, name TEXT, isintegral INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS ME_MemberUpgradeSetting (id INTEGER, code TEXT, name TEXT, idbeforeMemType INTEGER, idafterMemType INTEGER, upgradecondition NUMERIC, LowestTotalConsumAmount NUMERIC, LowestStorageAmount NUMERIC, ts TEXT);
