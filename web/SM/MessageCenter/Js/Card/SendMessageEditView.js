// The send card's script (MessageView.aspx?MenuCode=SYS252501): the card's controls whose action is in the repo are every card's
// (MessageViewBase.js: 确定, 取消; it has no code box); its other buttons open dialogs that are not here.
