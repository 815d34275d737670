// Stand-in: the BAP scripts' editor help (vsdoc), which the pages that include it (016 SearchPlanManager, 037 MessageViewBase) read
// nothing from; served so that they load it.
