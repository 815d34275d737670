-- 022-024 bank reconciliation on an account's data source: scheme S05 (bank statements against receipts, matched on the amount),
-- the two vouchers' metadata, three statements and two receipts of one customer.
insert into eap_Voucher(id,name,DtoName,Title) values (1,'BankAccountStatement','BEIBankAccountStatementDTO','银行对账单'),(2,'ArapReceiveVoucher','ArapReceivePaymentDTO','收款单');
insert into eap_VoucherControls(id,voucherid,Name,Title,FieldName,FieldType) values (1,1,'Amount','金额','amount','Decimal'),(2,1,'CpAccountNo','对方账号','cpAccountNo','String'),(3,2,'OrigAmount','原币金额','origAmount','Decimal'),(4,2,'Partner','往来单位','idpartner','Reference');
-- the receipt's settle lines (多结算明细), whose amounts the receipt sums
insert into eap_VoucherTable(ID,VoucherID,Name,DtoName,ParentFieldName) values ('T2',2,'ArapMultiSettleDetails','ArapMultiSettleDetailDTO','ArapMultiSettleDetails');
insert into eap_VoucherTableColumn(id,VoucherID,TableID,Name,Title,FieldName,FieldType) values (1,2,'T2','OrigAmount','原币金额','origAmount','Decimal');
-- the settlement card's templates (024): the card (IRSettlementInfoSetting) and its Load (BEISettlementInfoSetting), each the references settle style and bank account
insert into eap_Voucher(id,name,DtoName,Title) values (3,'IRSettlementInfoSetting','IRInteReconciliationSettlementInfoSettingDTO','结算信息设置'),(4,'BEISettlementInfoSetting','IRInteReconciliationSettlementInfoSettingDTO','结算信息设置');
insert into eap_VoucherControls(id,voucherid,Name,Title,FieldName,FieldType) values (5,3,'SettleStyle','结算方式','SettleStyle','Reference'),(6,3,'BankAccount','银行账户','BankAccount','Reference'),(7,4,'SettleStyle','结算方式','SettleStyle','Reference'),(8,4,'BankAccount','银行账户','BankAccount','Reference');
insert into eap_DTO(id,Name,TableName) values (1,'BEIBankAccountStatementDTO','BEI_BankAccountStatement'),(2,'ArapReceivePaymentDTO','ARAP_ReceivePayment'),(3,'IRBankFlowOppVoucherDTO',''),(4,'IRRecPayAccountVoucherDTO','');
insert into eap_DTOProperty(id,idDTO,Name,Type) values (1,1,'ID','int'),(2,1,'Amount','decimal'),(3,1,'CpAccountNo','string'),(4,2,'ID','int'),(5,2,'OrigAmount','decimal'),(6,2,'Code','string'),(7,3,'ID','int'),(8,3,'Amount','decimal'),(9,3,'CpAccountNo','string'),(10,4,'ID','int'),(11,4,'OrigAmount','decimal'),(12,4,'Code','string');
insert into IR_OppTcVoucherContrastViewSetCode(id,OppVoucher,TcVoucher,OppVoucherTableName,TcVoucherTableName,OppVoucherDtoName,TcVoucherDtoName,ViewSetCode) values (1,'BankAccountStatement','ArapReceiveVoucher','IRBankFlowOppVoucher','IRRecPayAccountVoucher','IRBankFlowOppVoucherDTO','IRRecPayAccountVoucherDTO','IR_BankToReceive');
insert into IR_Reconciliation_Scheme(id,code,name,FromVoucher,TCVoucher,ToVoucher,TranslateCode,IsStop) values (5,'S05','银行对账生收款','BankAccountStatement','ArapReceiveVoucher','ArapReceiveVoucher','S05','0');
insert into IR_Reconciliation_Rule(id,idIRReconciliationSchemeDTO,SchemeID,FromField,TCField,IsAmount,IsChecked) values (1,5,5,'Amount','OrigAmount',1,1);
insert into IR_Reconciliation_DefaultValue(id,idIRReconciliationSchemeDTO,SchemeID,TCField,TCValue) values (1,5,5,'BusiType','15');
-- S05's translation as the scheme page saves it (022): the statement's amount onto the receipt's settle line, one line from the statement, currency and rate of its bank account
insert into EAP_TranslateProcess(id,Code,Name,SourceVoucher,TargetVoucher,RuleCount) values (1,'S05','银行对账生收款','BankAccountStatement','ArapReceiveVoucher',4);
insert into EAP_TranslateRule(IdprocessInfo,Code,Source,SourceField,SourcePart,Target,TargetField,TargetFieldType,TargetPart,TranslateRuleType,Expression) values (1,'S05','Amount','Amount',1,'ArapMultiSettleDetails.OrigAmount','ArapMultiSettleDetails.OrigAmount','Decimal',1,0,null),
 (1,'S05','root','BankAccountStatement',0,'ArapMultiSettleDetails','ArapMultiSettleDetails','DTOCollection',2,0,null),(1,'S05',null,null,0,'Currency','Currency','DTO',1,1,'src.BankAccount.Currency'),
 (1,'S05',null,null,0,'ExchangeRate','ExchangeRate','Decimal',1,1,'bd.GetExchangeRate(src.BankAccount.Currency.Code,dt.NowTime())');
insert into SM_VoucherType(id,code,name,VoucherName) values (92,'ARAP01','收款单','ArapReceiveVoucher'),(50077,'BEI01','银行对账单','BankAccountStatement');
insert into eap_EnumItem(id,code,name) values ('601','00','已勾对'),('602','01','未勾对'),('871','01','收入');
insert into AA_Partner(id,code,name) values (1,'C01','客户一');
insert into AA_PartnerBankInfo(id,idPartner,PartnerBankAccount) values (1,1,'6222');
insert into AA_Currency(id,code,name,IsNative) values (1,'RMB','人民币',1);
insert into AA_BankAccount(id,code,name,BankNo,idcurrency) values (1,'BA1','基本户','6000',1);
insert into AA_SettleStyle(id,code,name) values (3,'03','电汇');
insert into BEI_BankAccountStatement(id,code,idBankAccount,amount,cpAccountNo,cpAccountName,DealTime,idDealDirection) values (11,'B11',1,100,'6222','客户一','2026-12-01 00:00:00',871),(12,'B12',1,50,'6222','客户一','2026-12-02 00:00:00',871),(13,'B13',1,30,'6222','客户一','2026-12-03 00:00:00',871);
insert into ARAP_ReceivePayment(id,code,VoucherDate,idpartner,origAmount,amount,voucherstate,isReceiveFlag) values (21,'SK-21','2026-12-01 00:00:00',1,100,100,189,1),(22,'SK-22','2026-12-02 00:00:00',1,50,50,189,1);
-- the double list's searches: the system plans pick scheme S05
insert into EAP_SearchInfo_Ext(Id,Code,Name,Title,SearchType) values (1,'IR01','IR_InteRecoDoubleList','智能对账生单',0),(2,'CS01','CS_BankCheckAccountDoubleList','银行对账',0);
insert into EAP_SearchItem_Ext(Id,SearchId,FieldName,ColumnName,FieldTitle,IsBetween,CompareSign,CanFilterSearch) values (1,1,'IRReconciliationSchemeDTO.Code','IRReconciliationSchemeDTO.Code','对账方案',0,'=',1);
insert into EAP_SearchPlanInfo_Ext(Id,SearchId,SearchName,PlanName,SearchStyle,IsDefault,IsSystem) values (1,1,'IR_InteRecoDoubleList','系统',11,0,1),(2,1,'IR_InteRecoDoubleList','系统',12,0,1),(3,2,'CS_BankCheckAccountDoubleList','系统',12,0,1);
insert into EAP_SearchPlanItem_Ext(Id,PlanId,SearchItemId,OrderNum,BeginValue) values (1,1,1,1,'S05'),(2,2,1,1,'S05');
-- the untick panel's search (trade and tick dates) and the double list's quick query (statement dates December 2026)
insert into EAP_SearchInfo_Ext(Id,Code,Name,Title,SearchType) values (3,'IR02','IR_UnTick','未勾对',0);
insert into EAP_SearchItem_Ext(Id,SearchId,FieldName,ColumnName,FieldTitle,IsBetween,CompareSign,CanFilterSearch) values (2,3,'tradeDate','tradeDate','交易日期',1,'=',1),(3,3,'tickDate','tickDate','勾对日期',1,'=',1),(4,1,'BEIBankAccountStatementDTO.VoucherDate','DealTime','日期',1,'=',1);
insert into EAP_SearchItemCtrlInfo_Ext(Id,ItemId,ControlType,PrefixCheckCtrlStyle,GroupLayoutStyle) values (1,2,'DateTextBox',0,'Horizion'),(2,3,'DateTextBox',0,'Horizion');
insert into EAP_SearchPlanInfo_Ext(Id,SearchId,SearchName,PlanName,SearchStyle,IsDefault,IsSystem) values (4,3,'IR_UnTick','系统',1,0,1),(5,1,'IR_InteRecoDoubleList','快速',13,0,1);
insert into EAP_SearchPlanItem_Ext(Id,PlanId,SearchItemId,OrderNum,BeginValue,EndValue) values (3,4,2,1,'',''),(4,4,3,2,'',''),(5,5,4,1,'2026-12-01','2026-12-31');
