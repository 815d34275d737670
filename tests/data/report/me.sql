insert into AA_DR_MemberType (id,code,name,isintegral) values (1,'01','普通卡',1),(2,'02','金卡',1);
insert into ME_MemberUpgradeSetting (id,code,idbeforeMemType,idafterMemType,upgradecondition,LowestTotalConsumAmount,LowestStorageAmount) values (1,'01',1,2,450,0,0);
insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate) values (1,'V01','王一','C01',1,'1636'),(2,'V02','李二','C02',1,'1636'),(3,'V03','张三','C03',1,'1636'),(4,'V04','赵四','C04',2,'1636');
insert into AA_DR_Member_Integral (idmember,balanceintegral) values (1,225),(2,470),(3,455),(4,900);
