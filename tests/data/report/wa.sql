insert into AA_WageClass values (1,'01','月薪','01',1,1),(2,'02','计件','01',1,1);
insert into AA_Wage values (1,1,1,1),(2,1,2,1);
insert into WA_WagesSettleVoucher (id,code,idWagesType,WagesYear,WagesMonth,VoucherState) values (1,'2026-11001',1,2026,11,189),(2,'2026-12001',1,2026,12,189),(3,'2026-12002',2,2026,12,189);
insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1,WI_2) values (1,1,7,8200,7350.5),(2,1,8,6100,5600),(3,2,7,8300,7440.5),(4,2,8,6200,5690),(5,3,7,900,900);
