-- 经营分析 test data: the fund analysis report with two cards, the person analysis report, one member on the data pool RCHK_FundAnalysis.
delete from RCHK_ReportModel; delete from RCHK_Report; delete from RCHK_Member; delete from RCHK_Dimension; delete from RCHK_Detail_Dimension; delete from RCHK_AnalysisModel; delete from RCHK_Info; delete from RCHK_SearchItem; delete from RCHK_Theme; delete from eap_accInformation;
insert into RCHK_ReportModel values (1,'FundAnalysis','资金分析'),(2,'PersonAnalysis','业务员分析');
insert into RCHK_Report values (10,'FundAnalysis','资金与风险',1,null,null,0,null,1,null,null,null),(11,'AccountBalance','垫资比',1,1,10,1,'chart',1,1,100,null),(12,'FundInFlow','资金流入分析',1,null,10,2,'chart',1,1,100,null),
 (20,'PersonAnalysis','业务员分析',1,null,null,0,null,2,null,null,null),(21,'ywy_sale','业务员销售',1,null,20,1,'chart',2,1,100,null);
insert into RCHK_Member values (100,'acc_SAAmount','销售额','Sum','DataPool','',1,null,null,'AMOUNT');
insert into RCHK_Dimension values (1,'Dept','部门',1);
insert into RCHK_Detail_Dimension values (1,1,1,1);
insert into RCHK_AnalysisModel(reportName,showIndex,content,showType,color) values ('AccountBalance',1,'<Date>垫资比高于预警线[warnLine]','51861','red');
insert into RCHK_AnalysisModel(reportName,showIndex,content,showType,dimensionCode,linkUrl) values ('AccountBalance',2,'{acc_SAAmount}','51866','Dept','/sa/list');
insert into RCHK_Info values ('warnLine','预警线','0.8','rate','AccountBalance');
insert into eap_accInformation(name,value) values ('RCHK_LastViewTime','2026-01-01 00:00:00');
create table if not exists RCHK_FundAnalysis (VoucherDate TEXT, Department INTEGER, Dept INTEGER, Dept_Name TEXT, acc_SAAmount NUMERIC);
delete from RCHK_FundAnalysis;
insert into RCHK_FundAnalysis values ('2026-12-05',1,1,'销售部',1200.5),('2026-12-09',1,1,'销售部',300),('2026-12-07',2,2,'门店',800),('2026-11-30',2,2,'门店',999);
drop table if exists RCHK_PersonAnalysis; create table RCHK_PersonAnalysis as select * from RCHK_FundAnalysis;
