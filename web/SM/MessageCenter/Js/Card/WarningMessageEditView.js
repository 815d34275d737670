// The warning rule card's script (MessageView.aspx?MenuCode=SYS2510): the card's controls whose action is in the repo are every card's
// (MessageViewBase.js: 确定 with the code check, 取消); its other buttons open dialogs that are not here.
