CREATE TABLE IF NOT EXISTS eap_ColumnSetWidth (UserId TEXT, ColumnSetKey TEXT, ColumnName TEXT, Width INTEGER);
-- a list's column set (the list's columns: Field, Caption, in ID order) by its name (a list's ColumnSetName, else its controller's type name)
CREATE TABLE IF NOT EXISTS eap_ColumnSetSolution (ID INTEGER PRIMARY KEY, Name TEXT);
CREATE TABLE IF NOT EXISTS Eap_ColumnSet (ID INTEGER PRIMARY KEY, SolutionID INTEGER, Field TEXT, Caption TEXT, IsSystem INTEGER);
CREATE TABLE IF NOT EXISTS Eap_ColumnSet_User (SolutionID INTEGER, Field TEXT, Caption TEXT);
-- 051's browser look-ups: an inventory's barcodes (by unit and free items), a user's print style of a list
CREATE TABLE IF NOT EXISTS AA_InvBarCode (id INTEGER PRIMARY KEY, code TEXT, name TEXT, barCode TEXT, idinventoryDTO INTEGER, idunit INTEGER, freeItem0 TEXT, freeItem1 TEXT, freeItem2 TEXT, freeItem3 TEXT, freeItem4 TEXT, freeItem5 TEXT, freeItem6 TEXT, freeItem7 TEXT, freeItem8 TEXT, freeItem9 TEXT);
CREATE TABLE IF NOT EXISTS eap_ListPrintStyle (UserId TEXT, ListName TEXT, PrintStyle TEXT);
