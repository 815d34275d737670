insert into EAP_Account (cAcc_Num,cAcc_Name,DsName,cState) values (1,'demo','acc1',1);
