-- ME（025-027）：会员类别的储值规则（满额赠送、累计储值）
CREATE TABLE IF NOT EXISTS AA_DR_MemberType_StorageRule (id INTEGER, idMemberTypeDTO INTEGER, storagetype TEXT, fullamount NUMERIC, presentamount NUMERIC, isStorageIntegral INTEGER, effectivedate TEXT, expirationdate TEXT, ts TEXT);
