// Stand-in: the BAP scripts' resource strings; the pages that include it (016 SearchPlanManager, 037 MessageViewBase, 051 ViewBase)
// read none of them; served so that they load it.
