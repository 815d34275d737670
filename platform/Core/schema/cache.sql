-- 013: cache-name templates of the cache-sync messages (CALVERIXCenter)
CREATE TABLE IF NOT EXISTS EAP_CacheTemplate (name TEXT, cachekey TEXT, tablename TEXT, ruleid INTEGER);
