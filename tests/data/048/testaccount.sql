insert into eap_user(id,code,name) values ('1','demo','demo');
insert into AA_MarketingOrgan(id,code,name) values (1,'01','总部');
insert into AA_DR_MemberType(id,code,name,IsSystem) values (1,'00','普通会员',1);
insert into AA_Warehouse(id,code,name) values (1,'W01','一号仓'),(2,'W02','二号仓');
insert into AA_Department(id,code,name,disabled) values (1,'D01','零售部',0);
insert into AA_Partner(id,code,name,idpartnerType) values (7,'C07','华联超市','Customer'),(8,'C08','百货大楼','Vendor');
insert into AA_Person(id,code,name,IsSalesman) values (3,'P03','王店员',1),(4,'P04','会计',0);
insert into AA_District(id,code,name) values (1,'01','华北');
insert into AA_Inventory(id,code,name,idUnitBySale) values (5,'I05','可乐',1),(6,'I06','纸杯',1),(9,'I09','雪碧',1);
insert into AA_InventoryClass(id,code,name,inId) values (1,'01','饮料','1'),(2,'02','日用品','2');
insert into eap_enum(id,enumType,code,name) values ('S1','DR_Shift','01','早班'),('S2','DR_Shift','02','中班'),
 ('B1','CorpBrand','01','自有品牌'),('Vendor','PartnerType','00','供应商'),('Customer','PartnerType','01','客户'),
 ('PO3','DR_PromotionObject','03','存货');
-- promotions: the module on, a period around today (the demo vouchers are dated within the last 60 days)
insert into eap_accInformation(name,value,OptionType) values ('Promotion','1',1);
insert into SM_Period(id,code,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState,isadjustment) values (1,'p1',strftime('%Y','now'),1,date('now','-90 days'),date('now','10 days'),0,0,0);
