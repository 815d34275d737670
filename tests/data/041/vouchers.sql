-- The source account's ledger for a voucher sync: the native currency, two accounts of 2026, vouchers 0001 and 0002 of 2026.12 and 0001 of 2026.11 (type 记), each with a debit and a credit entry, the first voucher's cash entry on department 2 (0101 of load.sh).
insert into AA_Currency(id,code,name,IsNative) values(1,'RMB','人民币',1);
insert into AA_Account(id,code,name,accountingyear,depth,IsEndNode) values(1,'1001','库存现金',2026,1,1),(2,'6001','主营业务收入',2026,1,1);
insert into GL_Doc(id,code,iddoctype,idperiod,accountingyear,accountingperiod,voucherdate) values(1,'0001',1,12,2026,12,'2026-12-05'),(2,'0002',1,12,2026,12,'2026-12-20'),(3,'0001',1,11,2026,11,'2026-11-10');
insert into GL_Entry(id,idDocDTO,summary,idaccount,idcurrency,amountdr,amountcr) values(1,1,'现销',1,1,100,null),(2,1,'现销',2,1,null,100),(3,2,'收款',1,1,250.5,null),(4,2,'收款',2,1,null,250.5),(5,3,'十一月',1,1,80,null),(6,3,'十一月',2,1,null,80);
insert into GL_AuxiliaryInfo(id,idEntryDTO,idauxAccDepartment) values(1,1,2);
