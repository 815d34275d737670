// The system pages' Chinese texts (SM/js/SM-zn-CN.js, included by the backup plan lists and the message rule lists): none of their scripts here
// reads one, so it holds none.
