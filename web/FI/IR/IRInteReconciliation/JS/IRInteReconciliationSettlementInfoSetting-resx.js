// The settlement card's texts (IRInteReconciliationSettlementInfoSetting.js).
var IRInteReconciliationSettlementInfoSetting_resx = {
    Saved: "结算信息已保存"
};
