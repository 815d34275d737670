// The organisation's account list (OrgMaintenanceAccountController): its buttons are the account lists' script beside this one, MaintenanceAccount.js.
document.write('<script type="text/javascript" src="' + document.currentScript.src.replace(/[^\/]*$/, "MaintenanceAccount.js") + '"></script>');
