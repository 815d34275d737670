// The personal rule card's script (MessageView.aspx?MenuCode=SYS2520): ticking 接收人附件 (chkReceiversAttachments) enables
// btnReceiversAttachments (not on a read-only card); the button uploads the workbook picked (attachment/upload.ashx) as the rule's
// receivers' attachment, under receiversAttachmentsId (a new rule's: the card's GetCode), then shows the files ValidateReciversAttachments
// refuses and puts the receivers GetReceievrsCountsFromAttachments counts into lbReceiversAttachmentCounter. 确定 saves the rule with that id.
var IndMessageEditView = { root: document.currentScript.src.replace(/SM\/MessageCenter\/.*$/, "") };
window.addEventListener("load", function () {
    var chk = document.getElementById("chkReceiversAttachments"), btn = document.getElementById("btnReceiversAttachments"),
        id = document.getElementById("receiversAttachmentsId"), counter = document.getElementById("lbReceiversAttachmentCounter");
    if (!chk || !btn) return;
    chk.onchange = function () { btn.disabled = !chk.checked || window.isReadOnly === true; };
    btn.onclick = function () {
        var f = document.createElement("input");
        f.type = "file";
        f.onchange = function () {
            var form = new FormData(), x = new XMLHttpRequest(), r, refused;
            if (!id.value) id.value = MessageTemplate.GetCode().value;
            form.append("associateId", id.value);
            form.append("file", f.files[0]);
            x.open("POST", IndMessageEditView.root + "attachment/upload.ashx", false);
            x.send(form);
            r = JSON.parse(x.responseText);
            if (r.error) return alert(r.error.Message);
            refused = MessageTemplate.ValidateReciversAttachments(id.value).value;
            if (refused) alert(refused.join("\n"));
            counter.textContent = MessageTemplate.GetReceievrsCountsFromAttachments(id.value).value;
        };
        f.click();
    };
});
