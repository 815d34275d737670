-- 同步工具 (folders 041, 042): an account's periods and voucher types the tool's voucher page reads.
CREATE TABLE IF NOT EXISTS SM_Period (id INTEGER, code TEXT, name TEXT, currentyear INTEGER, currentperiod INTEGER, begindate TEXT, enddate TEXT, FiTerminalState INTEGER, BizTerminalState INTEGER, isadjustment INTEGER, ts TEXT);
CREATE TABLE IF NOT EXISTS AA_DocType (id INTEGER, code TEXT, name TEXT, docword TEXT);
