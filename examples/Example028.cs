/*
 * Defines a piece-wage settlement DTO that also carries a department, plus a reference sync and a
 * voucher BE. The BE is for module "WL" with voucher type "WL10"; it skips default info and takes
 * its start period from the static Start. Run sets a logged-in user with the login date, sets
 * Start, and reseeds department 3 while clearing PBC_PieceWageSettle. It then gets a new voucher
 * and prints its defaults and wage period, saves it with department id 3, syncs references, and
 * reads it back by ID.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.DTO;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 028: a piece-wage settlement voucher of a module (as 056's are) gets its defaults and wage period,
    /// is saved and numbered, and read back with its department filled by the reference sync (J078).
    /// Input: &lt;login date yyyy-MM-dd&gt; &lt;module start yyyy-MM-dd&gt;
    /// </summary>
    public static class Example028
    {
        public class WageDTO : PieceWageSettleDTO
        {
            public object IdDepartment { get; set; }
            public DepartmentDTO Department { get; set; }
        }

        public class WageSync : PBCSyncReferenceBase<WageDTO, PieceWageSettleDetailDTO, PieceWageSettleDetailDTO>
        {
            /// <summary>
            /// This name is never assigned here, so the sync runs with it unset.
            /// </summary>
            public override string SyncReferenceStrVoucherName { get; set; }
        }

        public class WageVoucher : PBCVoucherBEBase<WageDTO, PieceWageSettleDetailDTO, PieceWageSettleDetailDTO>
        {
            public static DateTime Start;
            public WageVoucher() { VoucherTypeCode = "WL10"; }
            public override string Module { get { return "WL"; } }
            public override ISyncReference SyncReferenceInstance { get { return new WageSync(); } }
            /// <summary>
            /// The empty override leaves the voucher defaults to the base class's GetInstance.
            /// </summary>
            public override void SetVoucherDefaultInfo() { }
            public override PeriodDTO ThisSysInfoStartPeriod() { return new PeriodDTO { BeginDate = Start }; }
        }

        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS028", IsLogin = true, LoginDate = DateTime.Parse(input[0]) });
            WageVoucher.Start = DateTime.Parse(input[1]);
            DBSessionFactory.getDBSession().executeNonQuery("delete from AA_Department; insert into AA_Department (id, code, name) values (3, '03', '装卸组'); delete from PBC_PieceWageSettle");
            WageVoucher be = new WageVoucher();
            WageDTO dto = be.GetInstance(null);
            // WagesPeriodNew may be null, hence the ?. guard. The year and month are printed
            // separately.
            Console.WriteLine("J078 defaults source " + dto.DataSource.Code + " state " + dto.VoucherState.Code + " given out " + dto.IsGiveOut.Code + " piece type " + dto.PieceType.Code + " period " + dto.WagesPeriodNew?.Code + " " + dto.WagesYear + "-" + dto.WagesMonth);
            dto.Code = "WL-0001";
            dto.IdDepartment = 3;
            be.Create(dto);
            be.SyncReferenceInstance.SyncReferenceProperty(dto, null);
            Console.WriteLine("J078 saved id " + dto.ID + " department " + dto.Department?.Code + " " + dto.Department?.Name);
            WageDTO read = be.FindById(dto.ID);
            Console.WriteLine("J078 read " + read.Code + " " + read.VoucherTypeCode + " period " + read.WagesYear + "-" + read.WagesMonth);
        }
    }
}
