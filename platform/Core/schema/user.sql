-- 用户组的成员（platform UserService: IGroupService.FindUser；037 用户列表按组过滤）
CREATE TABLE IF NOT EXISTS EAP_UserGroupRelation (userid TEXT, groupid TEXT);
