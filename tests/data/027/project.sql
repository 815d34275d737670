insert into AA_Inventory (id,code,name,islaborcost,idunit,idUnitByRetail,idTaxRate) values (5,'SV01','洗车服务',1,1,1,'6');
insert into AA_ServiceProject (id,code,name,idinventory,isintegral) values (1,'P01','洗车',5,1);
insert into AA_Partner (id,code,name,sellcustomer,disabled,idmarketingOrgan) values (9,'C09','零售客户',1,0,'');
insert into AA_SettleStyle (id,code,name) values (1,'01','现金');
insert into AA_InventoryPrice (idinventory,idunit,retailPriceNew) values (5,1,35);
insert into ME_MemberProjectStorage_TimesCard (id,idmember,idserviceproject,buytimes,balancetimes,projectamount,balanceamount) values (1,1,1,10,10,300,300);
insert into AA_DR_Store (id,code,name,disabled,idmarketingOrgan) values (1,'S01','西湖店',0,2),(2,'S02','停用店',1,2);
