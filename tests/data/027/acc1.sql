insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,ts) values (1,'M1','王一','C1',1,'1636','t');
insert into ME_MemberStorage (id,code,voucherdate,idmember,storageamount,poststate,voucherstate,ts) values (1,'ME26-001','2026-12-01',1,500,'93003','189','t'),(2,'ME26-002','2026-12-02',1,300,'637','189','t');
insert into ME_MemberStorageDetail_b (id,idMemberStorageDTO,idmember,thisstorageamount,thispresentamount,ts) values (1,1,1,500,50,'t');
