/*
 * Tests a piece-wage voucher entity built on PBCVoucherBEBase. It uses a nested DTO that adds a
 * department id and a department, a sync-reference subclass, and a voucher subclass whose module
 * start period is settable. Each test gets a new temporary data folder and a logged-in user. The
 * defaults GetInstance fills depend on whether the module's start comes before or after that
 * user's login date.
 */
using System;
using System.IO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Xunit;

namespace Ufida.T.Tests.PBC
{
    /// <summary>J078: a module's piece-wage voucher on the 028 bases (as 056's are).</summary>
    public class PieceWageVoucherTests
    {
        public class WageDTO : PieceWageSettleDTO
        {
            public object IdDepartment { get; set; }
            public DepartmentDTO Department { get; set; }
        }

        /// <summary>
        /// Only supplies the voucher-name property; J078 relies on the base class to fill
        /// Department from IdDepartment.
        /// </summary>
        class Sync : PBCSyncReferenceBase<WageDTO, PieceWageSettleDetailDTO, PieceWageSettleDetailDTO>
        {
            public override string SyncReferenceStrVoucherName { get; set; }
        }

        class Voucher : PBCVoucherBEBase<WageDTO, PieceWageSettleDetailDTO, PieceWageSettleDetailDTO>
        {
            /// <summary>
            /// Returned by ThisSysInfoStartPeriod as the module's start; the second test moves it
            /// past the login date.
            /// </summary>
            public DateTime Start = new DateTime(2026, 1, 1);
            /// <summary>
            /// Set in the constructor; J078 checks that the saved voucher reads back WL10.
            /// </summary>
            public Voucher() { VoucherTypeCode = "WL10"; }
            public override string Module { get { return "WL"; } }
            public override ISyncReference SyncReferenceInstance { get { return new Sync(); } }
            public override void SetVoucherDefaultInfo() { }
            public override PeriodDTO ThisSysInfoStartPeriod() { return new PeriodDTO { BeginDate = Start }; }
        }

        public PieceWageVoucherTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-028-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc028", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
        }

        [Fact]
        public void J078_new_voucher_gets_defaults_and_wage_period_is_saved_and_its_department_filled()
        {
            // Department 3 must exist before the sync so that IdDepartment = 3 resolves to its
            // name.
            DBSessionFactory.getDBSession().executeNonQuery("insert into AA_Department (id, code, name) values (3, '03', '装卸组')");
            Voucher be = new Voucher();
            WageDTO dto = be.GetInstance(null);
            // GetInstance(null) fills the defaults. With the module started before the login date,
            // the wage period code, year and month follow the login month: 202612, 2026 and 12.
            Assert.Equal("17 00 01 01 202612 2026 12", string.Join(" ", dto.DataSource.Code, dto.VoucherState.Code, dto.IsGiveOut.Code, dto.PieceType.Code, dto.WagesPeriodNew.Code, dto.WagesYear, dto.WagesMonth));
            dto.Code = "WL-1";
            dto.IdDepartment = 3;
            be.Create(dto);
            // The sync runs on the DTO after Create and fills Department from IdDepartment.
            be.SyncReferenceInstance.SyncReferenceProperty(dto, null);
            Assert.Equal("装卸组", dto.Department.Name);
            Assert.Equal("WL10 12", be.FindById(dto.ID).VoucherTypeCode + " " + be.FindById(dto.ID).WagesMonth);
        }

        [Fact]
        public void Module_started_after_login_date_leaves_the_wage_period_empty()
        {
            // A start after the login date leaves WagesPeriodNew null and WagesYear at 0, where
            // the login month would otherwise be used.
            WageDTO dto = new Voucher { Start = new DateTime(2027, 1, 1) }.GetInstance(null);
            Assert.Null(dto.WagesPeriodNew);
            Assert.Equal(0, dto.WagesYear);
        }
    }
}
