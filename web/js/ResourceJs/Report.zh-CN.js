// Stand-in: the report resource strings (037 PrintCenterDetailBase.ImportJsFile); the print centre's search condition page reads none of
// them; served so that it loads it.
