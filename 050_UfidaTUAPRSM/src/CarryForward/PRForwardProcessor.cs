/*
 * Drives promotion carry-forward through eleven per-type processors, creating each one and calling
 * it in one fixed order in every phase. SetCarryForwardState has each processor mark its state,
 * CarryForward has each move its records, and RegulateAfterCarryForward hands each the source and
 * target account and period. Every phase builds fresh instances, so nothing held in instance
 * fields passes from one phase to the next. The SingleDiscount, SingleCashBack, SaleSingleCashBack
 * and SaleTrussFullGift processors take the carrying period and source account from the user
 * session, so those session entries must be in place before a phase runs.
 */
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.BusinessApplication.CarryForward.DataAccess;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DTOBase;
using Ufida.T.BAP.Base.DBUtility;
using Ufida.T.BAP.Base.CarryForward.Interface;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.UA.PR.SM.CarryForward
{
    /// <summary>
    /// Holds no fields of its own, so its behaviour depends only on its arguments and on what the
    /// processors it creates read from the session and the database.
    /// </summary>
    public class PRForwardProcessor : IBizCarryForward, IRegulateAfterCarryForward
    {
        #region IBizCarryForward 成员

		/// <summary>
		/// Calls SetState on each processor through IVoucherCarryForward. The account and period
		/// arguments are not handed on; the processors read them from the session. The calls run
		/// one after another, so if one processor throws, the types after it in the list are not
		/// reached, while the earlier ones have already run.
		/// </summary>
		public void SetCarryForwardState(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
			#region 促销单

			// The same eleven types appear in the same order here, in CarryForward and in
			// RegulateAfterCarryForward, so a type that is added or removed must be changed in all
			// three lists.
			IVoucherCarryForward singlePRForwardProcessorForSingleDiscount = new PRForwardProcessorForSingleDiscount();
			singlePRForwardProcessorForSingleDiscount.SetState();

			IVoucherCarryForward singlePRForwardProcessorForSingleCashBack = new PRForwardProcessorForSingleCashBack();
			singlePRForwardProcessorForSingleCashBack.SetState();

			IVoucherCarryForward singlePRForwardProcessorForWholeCashBack = new PRForwardProcessorForWholeCashBack();
			singlePRForwardProcessorForWholeCashBack.SetState();

			IVoucherCarryForward singlePRForwardProcessorForTrussFullCashBack = new PRForwardProcessorForTrussFullCashBack();
			singlePRForwardProcessorForTrussFullCashBack.SetState();

			IVoucherCarryForward singlePRForwardProcessorForWholeFullSingleDiscount = new PRForwardProcessorForWholeFullSingleDiscount();
			singlePRForwardProcessorForWholeFullSingleDiscount.SetState();

			IVoucherCarryForward singlePRForwardProcessorForSingleFullGift = new PRForwardProcessorForSingleFullGift();
			singlePRForwardProcessorForSingleFullGift.SetState();

			IVoucherCarryForward singlePRForwardProcessorForWholeFullGift = new PRForwardProcessorForWholeFullGift();
			singlePRForwardProcessorForWholeFullGift.SetState();

			IVoucherCarryForward singlePRForwardProcessorForTrussFullGift = new PRForwardProcessorForTrussFullGift();
			singlePRForwardProcessorForTrussFullGift.SetState();

			// The Sale-prefixed types run after the eight others. SaleSingleCashBack and
			// SaleTrussFullGift filter on promotion type codes 10 and 12, which differ from those
			// used by SingleDiscount (00) and SingleCashBack (01).
			IVoucherCarryForward singlePRForwardProcessorForSaleSingleCashBack = new PRForwardProcessorForSaleSingleCashBack();
			singlePRForwardProcessorForSaleSingleCashBack.SetState();

			IVoucherCarryForward singlePRForwardProcessorForSaleSingleFullGift = new PRForwardProcessorForSaleSingleFullGift();
			singlePRForwardProcessorForSaleSingleFullGift.SetState();

			IVoucherCarryForward singlePRForwardProcessorForSaleTrussFullGift = new PRForwardProcessorForSaleTrussFullGift();
			singlePRForwardProcessorForSaleTrussFullGift.SetState();
			#endregion
        }

		/// <summary>
		/// Calls CarryForward on each processor in the same order as SetCarryForwardState, again
		/// without passing on the account or period arguments. A processor that throws stops the
		/// run at that point, and the types after it are left unprocessed.
		/// </summary>
		public void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, out string state)
        {
            // state gets one fixed value before any processor runs, and nothing afterward changes
            // it, whatever the processors do.
            state = "PRForwarding";

			#region 促销

			// This is a new instance, not the one SetState ran on. Anything SetCarryForwardState
			// recorded has to reach this step through the session or the database rather than
			// through instance fields.
			IVoucherCarryForward singlePRForwardProcessorForSingleDiscount = new PRForwardProcessorForSingleDiscount();
			singlePRForwardProcessorForSingleDiscount.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForSingleCashBack = new PRForwardProcessorForSingleCashBack();
			singlePRForwardProcessorForSingleCashBack.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForWholeCashBack = new PRForwardProcessorForWholeCashBack();
			singlePRForwardProcessorForWholeCashBack.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForTrussFullCashBack = new PRForwardProcessorForTrussFullCashBack();
			singlePRForwardProcessorForTrussFullCashBack.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForWholeFullSingleDiscount = new PRForwardProcessorForWholeFullSingleDiscount();
			singlePRForwardProcessorForWholeFullSingleDiscount.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForSingleFullGift = new PRForwardProcessorForSingleFullGift();
			singlePRForwardProcessorForSingleFullGift.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForWholeFullGift = new PRForwardProcessorForWholeFullGift();
			singlePRForwardProcessorForWholeFullGift.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForTrussFullGift = new PRForwardProcessorForTrussFullGift();
			singlePRForwardProcessorForTrussFullGift.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForSaleSingleCashBack = new PRForwardProcessorForSaleSingleCashBack();
			singlePRForwardProcessorForSaleSingleCashBack.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForSaleSingleFullGift = new PRForwardProcessorForSaleSingleFullGift();
			singlePRForwardProcessorForSaleSingleFullGift.CarryForward();

			IVoucherCarryForward singlePRForwardProcessorForSaleTrussFullGift = new PRForwardProcessorForSaleTrussFullGift();
			singlePRForwardProcessorForSaleTrussFullGift.CarryForward();
			#endregion

        }

        /// <summary>
        /// Returns true for every account and period, so this module never halts carry-forward at
        /// validation.
        /// </summary>
        public bool Validate(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            return true;
        }
        #endregion

        #region IRegulateAfterCarryForward 成员

        /// <summary>
        /// Passes the four arguments unchanged to each processor's RegulateAfterCarryForward, in
        /// the same order as the other phases. The variables use the concrete class types, since
        /// the method called is the one each class implements from IRegulateAfterCarryForward.
        /// </summary>
        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
			#region 促销单

			PRForwardProcessorForSingleDiscount singlePRForwardProcessorForSingleDiscount = new PRForwardProcessorForSingleDiscount();
			singlePRForwardProcessorForSingleDiscount.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForSingleCashBack singlePRForwardProcessorForSingleCashBack = new PRForwardProcessorForSingleCashBack();
			singlePRForwardProcessorForSingleCashBack.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForWholeCashBack singlePRForwardProcessorForWholeCashBack = new PRForwardProcessorForWholeCashBack();
			singlePRForwardProcessorForWholeCashBack.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForTrussFullCashBack singlePRForwardProcessorForTrussFullCashBack = new PRForwardProcessorForTrussFullCashBack();
			singlePRForwardProcessorForTrussFullCashBack.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForWholeFullSingleDiscount singlePRForwardProcessorForWholeFullSingleDiscount = new PRForwardProcessorForWholeFullSingleDiscount();
			singlePRForwardProcessorForWholeFullSingleDiscount.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForSingleFullGift singlePRForwardProcessorForSingleFullGift = new PRForwardProcessorForSingleFullGift();
			singlePRForwardProcessorForSingleFullGift.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForWholeFullGift singlePRForwardProcessorForWholeFullGift = new PRForwardProcessorForWholeFullGift();
			singlePRForwardProcessorForWholeFullGift.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForTrussFullGift singlePRForwardProcessorForTrussFullGift = new PRForwardProcessorForTrussFullGift();
			singlePRForwardProcessorForTrussFullGift.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForSaleSingleCashBack singlePRForwardProcessorForSaleSingleCashBack = new PRForwardProcessorForSaleSingleCashBack();
			singlePRForwardProcessorForSaleSingleCashBack.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForSaleSingleFullGift singlePRForwardProcessorForSaleSingleFullGift = new PRForwardProcessorForSaleSingleFullGift();
			singlePRForwardProcessorForSaleSingleFullGift.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);

			PRForwardProcessorForSaleTrussFullGift singlePRForwardProcessorForSaleTrussFullGift = new PRForwardProcessorForSaleTrussFullGift();
			singlePRForwardProcessorForSaleTrussFullGift.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);
			#endregion
        }

        #endregion
    }
}
