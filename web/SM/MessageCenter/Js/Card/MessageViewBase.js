// The message cards' script (MessageView.aspx, every MenuCode): 确定 (btnOK) posts the card back as its button (__EVENTTARGET),
// so the card's server Click handler saves the rule or sends the message with the boxes filled; a new or copied rule (Action add|copy)
// whose code (txtMessageCode) the card's IsExitMessageCode finds taken is refused in the message box and not posted. 取消 (btn_Cancel)
// closes the card.
window.addEventListener("load", function () {
    var ok = document.getElementById("btnOK"), cancel = document.getElementById("btn_Cancel"), code = document.getElementById("txtMessageCode");
    if (ok) ok.onclick = function () {
        if (code && /[?&]Action=(add|copy)(&|$)/i.test(location.search) && MessageTemplate.IsExitMessageCode(code.value).value === true) {
            PageAlert("编码" + code.value + "已存在！");
            return;
        }
        var target = document.createElement("input");
        target.type = "hidden"; target.name = "__EVENTTARGET"; target.value = ok.id;
        ok.form.appendChild(target); ok.form.submit();
    };
    if (cancel) cancel.onclick = function () { window.close(); };
});
