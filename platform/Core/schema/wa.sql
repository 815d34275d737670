-- 薪资管理 (folders 054, 055): payroll vouchers and their lines (one WI_<id> column per salary item), opening wages, tax tables, wage classes and salary items.
CREATE TABLE IF NOT EXISTS WA_WagesSettleVoucher (id INTEGER, code TEXT, name TEXT, ts TEXT, VoucherDate TEXT, idWagesType INTEGER, WagesPeriodNew INTEGER, WagesYear INTEGER, WagesMonth INTEGER, ShouldGiveOutTotal REAL, ActualGiveOutTotal REAL, VoucherState INTEGER, IsGiveOut INTEGER, GiveOuter TEXT, GiveOutDate TEXT, maker TEXT, auditor TEXT, AuditedDate TEXT, AuditorId TEXT);
CREATE TABLE IF NOT EXISTS WA_WagesSettleVoucher_b (id INTEGER, idWagesSettleVoucherDTO INTEGER, idPerson INTEGER, iddepartment INTEGER, WI_1 REAL, WI_2 REAL, WI_3 REAL);
CREATE TABLE IF NOT EXISTS WA_InitialWageHead (id INTEGER, code TEXT, name TEXT, ts TEXT, Period TEXT);
CREATE TABLE IF NOT EXISTS WA_InitialWage (id INTEGER, idInitialWageHeadDTO INTEGER, Period TEXT, IdPerson INTEGER, PersonCode TEXT, PersonName TEXT, CumIncidence REAL, CumDeduction REAL);
CREATE TABLE IF NOT EXISTS WA_TaxRate (id INTEGER, code TEXT, name TEXT, ts TEXT, BaseLine INTEGER, VoucherDate TEXT);
CREATE TABLE IF NOT EXISTS WA_TaxRate_b (id INTEGER, idTaxRateDTO INTEGER, code TEXT, MinLine REAL, MaxLine REAL, TaxRate REAL, DelNumber REAL);
CREATE TABLE IF NOT EXISTS AA_WageClass (id INTEGER, code TEXT, name TEXT, wageType TEXT, isEndNode BIT, isMobileShow BIT);
CREATE TABLE IF NOT EXISTS AA_Wage (id INTEGER, wageClassId INTEGER, idSalaryItem INTEGER, isMobileShow BIT);
CREATE TABLE IF NOT EXISTS AA_SalaryItem (id INTEGER, code TEXT, name TEXT, fieldType INTEGER, sequenceNumber INTEGER, salaryClassCode TEXT, IsMobileTotalItem BIT, MobileTotalItemIndex INTEGER, MobileTotalItemShowTitle TEXT);
-- 工资结算单待审列表(055 WagesSettleVoucherService.Execute)：业务类型
CREATE TABLE IF NOT EXISTS AA_AssetClass (id INTEGER, name TEXT);
