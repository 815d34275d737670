// Stand-in: the print services' page script, which the message cards include (037 MessageViewBase.AddJsFile2View); the cards'
// scripts here call nothing of it; served so that they load it.
