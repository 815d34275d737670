-- 022-024 bank reconciliation on an account's data source: scheme S05 (bank statements against receipts, matched on the amount),
-- three statements and two receipts of one customer (the vouchers' metadata, the searches and the card's templates are the program's presets).
insert into IR_Reconciliation_Scheme(id,code,name,FromVoucher,TCVoucher,ToVoucher,TranslateCode,IsStop) values (5,'S05','银行对账生收款','BankAccountStatement','ArapReceiveVoucher','ArapReceiveVoucher','S05','0');
insert into IR_Reconciliation_Rule(id,idIRReconciliationSchemeDTO,SchemeID,FromField,TCField,IsAmount,IsChecked) values (1,5,5,'Amount','OrigAmount',1,1);
insert into IR_Reconciliation_DefaultValue(id,idIRReconciliationSchemeDTO,SchemeID,TCField,TCValue) values (1,5,5,'BusiType','15');
-- S05's translation as the scheme page saves it (022): the statement's amount onto the receipt's settle line, one line from the statement, currency and rate of its bank account
insert into EAP_TranslateProcess(id,Code,Name,SourceVoucher,TargetVoucher,RuleCount) values (1,'S05','银行对账生收款','BankAccountStatement','ArapReceiveVoucher',4);
insert into EAP_TranslateRule(IdprocessInfo,Code,Source,SourceField,SourcePart,Target,TargetField,TargetFieldType,TargetPart,TranslateRuleType,Expression) values (1,'S05','Amount','Amount',1,'ArapMultiSettleDetails.OrigAmount','ArapMultiSettleDetails.OrigAmount','Decimal',1,0,null),
 (1,'S05','root','BankAccountStatement',0,'ArapMultiSettleDetails','ArapMultiSettleDetails','DTOCollection',2,0,null),(1,'S05',null,null,0,'Currency','Currency','DTO',1,1,'src.BankAccount.Currency'),
 (1,'S05',null,null,0,'ExchangeRate','ExchangeRate','Decimal',1,1,'bd.GetExchangeRate(src.BankAccount.Currency.Code,dt.NowTime())');
insert into AA_Partner(id,code,name) values (1,'C01','客户一');
insert into AA_PartnerBankInfo(id,idPartner,PartnerBankAccount) values (1,1,'6222');
insert into AA_Currency(id,code,name,IsNative) select 1,'RMB','人民币',1 where not exists (select 1 from AA_Currency where IsNative=1);
insert into AA_BankAccount(id,code,name,BankNo,idcurrency) values (1,'BA1','基本户','6000',1);
insert into AA_SettleStyle(id,code,name) values (3,'03','电汇');
insert into BEI_BankAccountStatement(id,code,idBankAccount,amount,cpAccountNo,cpAccountName,DealTime,idDealDirection) values (11,'B11',1,100,'6222','客户一','2026-12-01 00:00:00',871),(12,'B12',1,50,'6222','客户一','2026-12-02 00:00:00',871),(13,'B13',1,30,'6222','客户一','2026-12-03 00:00:00',871);
insert into ARAP_ReceivePayment(id,code,VoucherDate,idpartner,origAmount,amount,voucherstate,isReceiveFlag) values (21,'SK-21','2026-12-01 00:00:00',1,100,100,189,1),(22,'SK-22','2026-12-02 00:00:00',1,50,50,189,1);
