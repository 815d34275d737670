-- 现存量（048 的批号自动分配读批号；026 IntegralForGiftSettingBP、零售可用量检查读数量）
CREATE TABLE IF NOT EXISTS ST_CurrentStock (id INTEGER, idinventory INTEGER, idwarehouse INTEGER, idmarketingOrgan INTEGER, batch TEXT, baseQuantity REAL);
