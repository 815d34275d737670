// The server list's script (MaintenanceServerController): 新增 creates a server of the name and address asked (Create, AjaxPro), 修改 changes
// the one ticked (FindById, then Update), 删除 deletes those ticked (DeleteAction, ID), each then opening the list again; 刷新 draws LoadDataAction's servers.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/SM\/.*$/, "SM/js/SMPage.js") + '"></script>');
window.addEventListener("load", function () {
    var ctl = Ufida.T.SM.UIP.MaintenanceServerController, l = SMPage.list("MaintenanceServerController", ["Name", "IP", "ServiceType", "OutIP", "CPU", "Memory", "ServerStatus", "Memo"], true);
    function done(r) { if (r && r.error) alert(r.error.Message); location.reload(); }
    function ask(s) { s.Name = prompt("服务器名称", s.Name || ""); s.IP = s.Name && prompt("内网IP", s.IP || ""); return s.IP ? s : null; }
    l.click("New", function () { var s = ask({ ID: "" }); if (s) done(ctl.Create(s)); });
    l.click("Modify", function () {
        var ids = l.ticked(), s = ids.length == 1 ? ctl.FindById(ids[0]).value : null;
        if (s && ask(s)) done(ctl.Update({ ID: s.ID, Name: s.Name, IP: s.IP, ServiceType: s.ServiceType, OutIP: s.OutIP, CPU: s.CPU, Memory: s.Memory, ServerStatus: s.ServerStatus, Memo: s.Memo }));
    });
    l.click("Delete", function () { var ids = l.ticked(); ids.forEach(function (id) { l.post("DeleteAction", { ID: id }); }); if (ids.length) location.reload(); });
    l.click("Fresh", function () { l.draw(l.post("LoadDataAction")); });
});
