-- 登录（015 REST授权、005、web/SM/Login.ashx）: 系统数据源的用户，password为所存密码(与登录时给出的相同即可)，isAdmin为1的是系统管理员
CREATE TABLE IF NOT EXISTS eap_user (id TEXT, code TEXT, name TEXT, password TEXT, IdPerson INTEGER, isStoped INTEGER DEFAULT 0, email TEXT, mobile TEXT, isAdmin INTEGER, IsSystem INTEGER DEFAULT 0, ActorType INTEGER DEFAULT 0, IsWeb INTEGER, CloudUserId TEXT, IdMarketingOrgan INTEGER,
  UserID TEXT, cAcc_Num INTEGER);   -- UserID, cAcc_Num: 系统库中用户在账套里的ID与账套号（055 微信工资条按此取手机号）
