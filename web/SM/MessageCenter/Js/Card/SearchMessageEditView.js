// The report rule card's script (MessageView.aspx?MenuCode=SYS2515): the receivers grid's user lists (the handlers the card names for
// them, OnUserBeforeDropDown and OnUserRefClicked) offer only the users who hold the report's right (the card's GetUserIdsByFunctionAuth,
// asked once: 'id','id',...); a user already picked in the row stays.
var SearchMessageEditView = { holders: null };
function OnUserBeforeDropDown(list) {
    if (SearchMessageEditView.holders == null) SearchMessageEditView.holders = (MessageTemplate.GetUserIdsByFunctionAuth().value || "").split(",");
    [].slice.call(list.options).forEach(function (o) {
        if (o.value && !o.selected && SearchMessageEditView.holders.indexOf("'" + o.value + "'") < 0) list.removeChild(o);
    });
}
var OnUserRefClicked = OnUserBeforeDropDown;
