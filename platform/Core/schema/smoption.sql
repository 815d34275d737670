-- 037 account settings (J110, J111; the account's): the auxiliary-accounting items (aatype 0 the fixed ones, the others the archives an
-- extended item ExAuxAcc1..10 may name), the options' script expressions (an option's JsExpressionName → its expression)
CREATE TABLE IF NOT EXISTS SM_AuxiliaryAccounting (id TEXT, aatype INTEGER, name TEXT, title TEXT, recordtitle TEXT, indexorder INTEGER, isapply BIT, dtoName TEXT, dtoID TEXT, description TEXT, Visible BIT);
CREATE TABLE IF NOT EXISTS EAP_AccInfoExpression (name TEXT, expression TEXT);
