CREATE TABLE IF NOT EXISTS eap_PrintControl (id TEXT, supMenuName TEXT, voucherInfoid TEXT, voucherInfoName TEXT, title TEXT, PrintOccasion TEXT, iscontrol INTEGER, maxPrintNum INTEGER, Password TEXT);
CREATE TABLE IF NOT EXISTS SM_PrintSolutionType (id TEXT, code TEXT, name TEXT, ts TEXT, IsLeaf INTEGER, IsSystem INTEGER, Visible INTEGER, IdParent TEXT, IsEnable INTEGER, InId INTEGER);
CREATE TABLE IF NOT EXISTS SM_PrintSolution (id TEXT, code TEXT, name TEXT, ts TEXT, ObjectName TEXT, IdQuerySolution TEXT, PrintSolutionType INTEGER, idPrintSolutionType TEXT);
