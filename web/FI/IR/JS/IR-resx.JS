// Stand-in: the reconciliation pages' resource strings; the double list that includes it (IRInteReconciliationDoubleListController)
// reads none of them; served so that it loads it.
