-- 离线同步 (folder 017): the sync-file bookkeeping; the accounts ContextManager acts for.
CREATE TABLE IF NOT EXISTS Eap_syncfileinfo (id TEXT, posmaxts TEXT, maxts TEXT, makedate TEXT, filepath TEXT, reqpos TEXT, datatype INTEGER, filename TEXT, accnum TEXT, posOtherMaxTs TEXT, maxOtherTS TEXT, BAPType TEXT);
CREATE TABLE IF NOT EXISTS Eap_account (cAcc_num INTEGER, cAcc_Name TEXT, DsName TEXT, cState INTEGER, iYear INTEGER, iDuration INTEGER, cAcc_MasterName TEXT, cacc_type INTEGER, version TEXT);
