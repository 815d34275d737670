-- 003: users bound to cloud-app users; account options (name/value) of the control database
CREATE TABLE IF NOT EXISTS EAP_AppUserAssociation (ID TEXT, UserID TEXT, AppID TEXT, AppUserID TEXT, AppUserName TEXT,
  AccessToken TEXT, RefreshToken TEXT, ExpiredTime TEXT, BindState TEXT, IsAdmin TEXT, LastUpdateTime TEXT);
