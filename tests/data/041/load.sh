#!/bin/bash
# Makes the data sources of a live sync in the folder given (the web app's DataFolder): the schema, then accounts.sql's parts.
set -e
D=$1; S=$(cd "$(dirname "$0")/../../.." && pwd)/platform/Core/schema
mkdir -p "$D"
for db in CALVERIXSystem SrcDs DstDs; do cat "$S"/*.sql | sqlite3 "$D/$db.db"; done
sqlite3 "$D/CALVERIXSystem.db" "insert into eap_user(id,name,password) values('1','demo','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'src','SrcDs'),(2,'dst','DstDs');"
sqlite3 "$D/SrcDs.db" "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1),(3,'02','销售部',null,1),(4,'03','仓储部',null,1);"
sqlite3 "$D/DstDs.db" "insert into AA_Department(id,code,name,isEndNode) values(1,'02','销售部',1),(2,'09','门店',1);"
# both: the periods of 2026, the ledger enabled from period 1, precisions, automatic voucher numbers, one voucher type
for db in SrcDs DstDs; do sqlite3 "$D/$db.db" "with recursive m(n) as (select 1 union all select n+1 from m where n<12)
 insert into SM_Period(id,code,currentyear,currentperiod,begindate,enddate,FiTerminalState) select n,'2026'||printf('%02d',n),2026,n,date('2026-01-01','+'||(n-1)||' months'),date('2026-01-01','+'||n||' months','-1 day'),0 from m;
 insert into eap_accInformation(name,value,SysID,Caption,optiontype,idEnablePeriod) values('Ledger','1','GL','总账',1,1),('QuantityPrecision','2','SM','数量',0,null),('PricePrecision','2','SM','单价',0,null),('IsMultiCurrency','0','SM','多币种',0,null);
 insert into SM_VoucherType(id,code,name,isautocreate,serialnolength) values(1,'GL01','凭证',1,4);
 insert into AA_DocType(id,code,name,docword) values(1,'01','记','记');"; done
