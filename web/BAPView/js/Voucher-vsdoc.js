// The voucher card's client side (the WebVoucher the server renders: a box per field, named "<voucher id>$<control name>", read-only while
// the card is in its read state): Voucher.Box finds a field's box, Voucher.Edit opens the fields named to typing.
var Voucher = {
    Box: function (voucher, name) { return document.getElementsByName(voucher + "$" + name)[0]; },
    Edit: function (voucher, names) {
        names.forEach(function (name) { Voucher.Box(voucher, name).removeAttribute("readonly"); });
    }
};
