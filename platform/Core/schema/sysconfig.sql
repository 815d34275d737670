-- 系统库配置（040）：系统版本、升级记录、补丁
CREATE TABLE IF NOT EXISTS eap_configPath (id TEXT, SysVersionNo TEXT, ServiceId TEXT);
CREATE TABLE IF NOT EXISTS sm_upgrade (Version TEXT);
CREATE TABLE IF NOT EXISTS Eap_PatchInfo (appNo TEXT, Status INTEGER);
