// The reconciliation pages' texts (FI/IR/IRInteReconciliation/JS/IRInteReconciliationDoubleList.js).
var IR_resx = {
    NoRowTicked: "请先勾选要勾对或取消勾对的单据"
};
