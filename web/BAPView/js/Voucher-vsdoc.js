// The voucher card's client side (the WebVoucher the server renders: a box per field, named "<voucher id>$<control name>", read-only while
// the card is in its read state): Voucher.Box finds a field's box, Voucher.Edit opens the fields named to typing, Voucher.Value is what a box
// holds: a reference's box its ID (data-id) while it shows the reference's name, else what is typed.
var Voucher = {
    Box: function (voucher, name) { return document.getElementsByName(voucher + "$" + name)[0]; },
    Value: function (voucher, name) {
        var box = Voucher.Box(voucher, name);
        return box.value === box.defaultValue && box.hasAttribute("data-id") ? box.getAttribute("data-id") : box.value;
    },
    Edit: function (voucher, names) {
        names.forEach(function (name) { Voucher.Box(voucher, name).removeAttribute("readonly"); });
    }
};
