// The page framework's message box (~/JS/MessageBox.js: 052's message page includes it, the framework's pages and the message
// cards include it in their markup). MessageBox.Alert(title, message, fn, option) shows the title and the message in a box over
// the page; its OK button (UA_Common_ClientTip_OK, where the page sets it) closes the box and then calls fn. option.MultiLine: the
// message breaks at each "\n" in its text (052 joins a business error's lines so); option.Icon: the box's class (Error, Warning).
// The names the pages write for it where they differ: Talert('title <br> message', n) (052's handlers, where MessageBox is not
// loaded; n is not used: nothing in the code says what it is) and PageAlert(message) (the message cards' answers).
var MessageBox = {
    Alert: function (title, message, fn, option) {
        option = option || {};
        var box = document.createElement("div"), ok = document.createElement("input");
        box.className = "MessageBox " + (option.Icon || "");
        box.appendChild(document.createElement("div")).textContent = title;
        (option.MultiLine ? String(message).split("\\n") : [message]).forEach(function (line) {
            box.appendChild(document.createElement("p")).textContent = line;
        });
        ok.type = "button";
        ok.value = typeof UA_Common_ClientTip_OK == "undefined" ? "确定" : UA_Common_ClientTip_OK;
        ok.onclick = function () {
            box.parentNode.removeChild(box);
            if (typeof fn == "function") fn();
        };
        document.body.appendChild(box).appendChild(ok);
    }
};

function Talert(text) {
    var parts = String(text).split(/\s*<br\s*\/?>\s*/i);
    MessageBox.Alert(parts.shift(), parts.join(" "));
}

function PageAlert(message) {
    MessageBox.Alert("", message);
}

// A page opened on its own, with no portal above it: 052's session message signs out through the page (top.logout),
// which closes the window, as 052's memory message closes it where there is no portal.
if (window.top == window && !window.logout) window.logout = function () { window.close(); };
