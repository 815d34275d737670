/*
 * Carries this module's vouchers and settings into the next period by running one carry-forward
 * object per kind in a fixed sequence. CarryForward hands state back as "DIForwarding" and then
 * calls CarryForward on nine objects, from stock requests and distributions through the
 * replenishment, RRA and transfer-relation ones. SetCarryForwardState and
 * RegulateAfterCarryForward touch only the stock request, distribution and stock sales report
 * objects. Each object is created fresh inside each call, and none is kept in fields here.
 */
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.BAP.Base.CarryForward.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MQ;
using Ufida.T.EAP.QueryEngine;
using Ufida.T.SM.Const;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.State;

namespace Ufida.T.UA.DI.CarryForward
{
    public class CarryForwardProcessor : IBizCarryForward, IRegulateAfterCarryForward
    {
        public void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, out string state)
        {
            // The out parameter is assigned before any carry-forward runs, so it already holds
            // this value if one of the calls below throws and stops the rest.
            state = "DIForwarding";
            IVoucherCarryForward iVoucherCarry = new StockRequestCarryFarward();
            iVoucherCarry.CarryForward();
            IVoucherCarryForward iVoucherCarry2 = new DistributionCarryFarward();
            iVoucherCarry2.CarryForward();
            IVoucherCarryForward iVoucherStockSalesReport = new StockSalesReportCarryForward();
            iVoucherStockSalesReport.CarryForward();
            IVoucherCarryForward iVoucherReplenishmentPriorityLevel = new ReplenishmentPriorityLeveCarryForward();
            iVoucherReplenishmentPriorityLevel.CarryForward();
            IVoucherCarryForward iVoucherRRAOption = new RRAOptionCarryForward();
            iVoucherRRAOption.CarryForward();
            IVoucherCarryForward iVoucherRRARuleObj = new RRARuleObjCarryForward();
            iVoucherRRARuleObj.CarryForward();
            IVoucherCarryForward iVoucherRRARuleSetStore = new RRARuleSetStoreCarryForward();
            iVoucherRRARuleSetStore.CarryForward();
            IVoucherCarryForward iVoucherRRARuleSetCustomer = new RRARuleSetCustomerCarryForward();
            iVoucherRRARuleSetCustomer.CarryForward();
            IVoucherCarryForward iVoucherTransferRelation = new TransferRelationCarryForward();
            iVoucherTransferRelation.CarryForward();
        }

        /// <summary>
        /// Only three of the nine kinds carried forward above get SetState here, in the same
        /// relative order.
        /// </summary>
        public void SetCarryForwardState(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            IVoucherCarryForward iVoucher = new StockRequestCarryFarward();
            iVoucher.SetState();
            IVoucherCarryForward iVoucherDistribution = new DistributionCarryFarward();
            iVoucherDistribution.SetState();

            IVoucherCarryForward iVoucherStockSalesReport = new StockSalesReportCarryForward();
            iVoucherStockSalesReport.SetState();
        }

        /// <summary>
        /// Always passes validation, whatever database or period is given.
        /// </summary>
        public bool Validate(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            return true;
        }

        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
            // The database info and both periods reach only these three objects; CarryForward
            // itself calls its objects with no arguments.
            StockRequestCarryFarward iVoucher = new StockRequestCarryFarward();
            iVoucher.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);
            DistributionCarryFarward iVoucherDistribution = new DistributionCarryFarward();
            iVoucherDistribution.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);
            StockSalesReportCarryForward iVoucherStockSalesReport = new StockSalesReportCarryForward();
            iVoucherStockSalesReport.RegulateAfterCarryForward(srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);
        }
    }
}
