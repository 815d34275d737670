// The voucher rule card's script (MessageView.aspx?MenuCode=SYS2501): picking the message object (rcbMessageObject, a voucher type) fills
// the print-template list (rcbSentTemplate) with that voucher type's templates (the card's GetPrintTemplateByMessageObjectId), after a
// blank item as the card's own list has; no object picked: only the blank item. A card opened with an object picked (edit, copy, or
// posted back) lists its templates so too, the template picked staying picked.
window.addEventListener("load", function () {
    var obj = document.getElementById("rcbMessageObject"), tpl = document.getElementById("rcbSentTemplate");
    if (!obj || !tpl) return;
    function fill() {
        var picked = tpl.value, items = obj.value ? MessageTemplate.GetPrintTemplateByMessageObjectId(obj.value).value || [] : [];
        tpl.options.length = 0;
        tpl.add(new Option("", ""));
        items.forEach(function (item) { tpl.add(new Option(item.Name, item.Id, false, item.Id == picked)); });
    }
    obj.addEventListener("change", fill);
    if (obj.value) fill();
});
