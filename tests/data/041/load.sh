#!/bin/bash
# Makes the data sources of a live sync in the folder given (the web app's DataFolder): the user, two accounts, their departments, account.sql in each;
# src's ledger (vouchers.sql), dst's own voucher 0001 of 2026.12.
set -e
D=$1; S=$(cd "$(dirname "$0")/../../.." && pwd)/platform/Core/schema
mkdir -p "$D"
for db in CALVERIXSystem SrcDs DstDs; do cat "$S"/*.sql | sqlite3 "$D/$db.db"; done
sqlite3 "$D/CALVERIXSystem.db" "insert into eap_user(id,name,password) values('1','demo','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'src','SrcDs'),(2,'dst','DstDs');"
sqlite3 "$D/SrcDs.db" "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1),(3,'02','销售部',null,1),(4,'03','仓储部',null,1);"
sqlite3 "$D/DstDs.db" "insert into AA_Department(id,code,name,isEndNode) values(1,'02','销售部',1),(2,'09','门店',1);"
for db in SrcDs DstDs; do sqlite3 "$D/$db.db" < "$(dirname "$0")/account.sql"; done
sqlite3 "$D/SrcDs.db" < "$(dirname "$0")/vouchers.sql"
sqlite3 "$D/DstDs.db" "insert into GL_Doc(id,code,iddoctype,idperiod,accountingyear,accountingperiod,voucherdate) values(1,'0001',1,12,2026,12,'2026-12-01');"
