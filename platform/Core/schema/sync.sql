-- 离线同步 (folder 017): the sync-file bookkeeping.
CREATE TABLE IF NOT EXISTS Eap_syncfileinfo (id TEXT, posmaxts TEXT, maxts TEXT, makedate TEXT, filepath TEXT, reqpos TEXT, datatype INTEGER, filename TEXT, accnum TEXT, posOtherMaxTs TEXT, maxOtherTS TEXT, BAPType TEXT);
