// The list of warning message rules (SYS2510): its buttons are the rule lists' script beside this one, VoucherMessageRuleList.js.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/[^\/]*$/, "VoucherMessageRuleList.js") + '"></script>');
