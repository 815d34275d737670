-- 参照 (014): 参照数据源的设置。
CREATE TABLE IF NOT EXISTS Eap_RefSet (DataSourceKey nvarchar, DataSourceName nvarchar, DisplayType int, CategoryTree nvarchar, CategoryData nvarchar, RelationCodeField nvarchar, TreeTitle nvarchar, TreeLevelIdField nvarchar, TreeLevelNameField nvarchar, TreeLevelGradeField nvarchar, TreeOneOrderByClause nvarchar, TreeTwoOrderByClause nvarchar);
