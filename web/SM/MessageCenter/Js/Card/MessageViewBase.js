// The message cards' script (MessageView.aspx, every MenuCode): 确定 (btnOK) posts the card back as its button (__EVENTTARGET),
// so the card's server Click handler saves the rule or sends the message with the boxes filled.
window.addEventListener("load", function () {
    var ok = document.getElementById("btnOK");
    if (ok) ok.onclick = function () {
        var target = document.createElement("input");
        target.type = "hidden"; target.name = "__EVENTTARGET"; target.value = ok.id;
        ok.form.appendChild(target); ok.form.submit();
    };
});
