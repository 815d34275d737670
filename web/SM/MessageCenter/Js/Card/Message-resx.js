// Stand-in: the message cards' resource strings (037 MessageViewBase.AddJsFile2View); the cards' scripts here read none of them;
// served so that they load it.
