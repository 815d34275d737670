-- 经营分析 test data: the data pool RCHK_FundAnalysis (and RCHK_PersonAnalysis) of the account's dashboards (their definitions are the account's from its start).
delete from RCHK_SearchItem; delete from RCHK_Theme;
update eap_accInformation set value='2026-01-01 00:00:00' where name='RCHK_LastViewTime';
create table if not exists RCHK_FundAnalysis (VoucherDate TEXT, Department INTEGER, Dept INTEGER, Dept_Name TEXT, acc_SAAmount NUMERIC);
delete from RCHK_FundAnalysis;
insert into RCHK_FundAnalysis values ('2026-12-05',1,1,'销售部',1200.5),('2026-12-09',1,1,'销售部',300),('2026-12-07',2,2,'门店',800),('2026-11-30',2,2,'门店',999);
drop table if exists RCHK_PersonAnalysis; create table RCHK_PersonAnalysis as select * from RCHK_FundAnalysis;
