insert into PBC_PieceWageSettle (id,code,VoucherTypeCode,WageTotal) values (1,'WL10-001','WL10',120),(2,'WL10-002','WL10',45.5),(3,'WL20-001','WL20',90),(4,'PW-001','PW01',300);
