/*
 * Applies a fixed set of function-enable handlers when an account option changes. The constructor
 * adds one menu code and one menu tree ID, fills the handler list, and passes this operator to
 * each handler's eight ...Operator methods in a fixed order. It then clears the privilege cache
 * for the current user's data source. Operate runs the base step, then every handler's Operate in
 * list order, and clears the cache again.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.UA.DI.FunctionEnable;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.UA.DI.FunctionEnable.DIEnable;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.UA.DI.FunctionEnable.DIEnable.Report;
using Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher;
namespace Ufida.T.UA.DI.FunctionEnable
{
    public class DIEnableOperator : AbstractOperator
    {
        /// <summary>
        /// Filled only by InitInstanceList, so it stays null until the constructor calls that
        /// method.
        /// </summary>
        List<IDIFunctionEnable> instatnceList;
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            instatnceList.ForEach(o =>
            {
                o.Operate(accountInfoDTO, dataStatus);
            });
            // Skipped when no user is on the current context. Otherwise the cache for that user's
            // DataSource is cleared after all handlers have run.
            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }

        }


        public DIEnableOperator()
        {
            MenuCode.Add("DI;");
            MenuTreeVisibilityByID.Add("53");
            // Must run before the ForEach below, because ForEach on a null list would throw.
            InitInstanceList();
            instatnceList.ForEach(o =>
            {
                o.ColumnOperator(this);
                o.MenuOperator(this);
                o.PRTOperator(this);
                o.SearchOperator(this);
                o.ToolBarOperator(this);
                o.VoucherDesignerOperator(this);
                o.VoucherDetailsOperator(this);
                o.VoucherOperator(this);
            });
            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }
        }

        /// <summary>
        /// Creates a new list of ten handlers. The order here is the order in which the constructor
        /// and Operate call them.
        /// </summary>
        private void InitInstanceList()
        {
            instatnceList = new List<IDIFunctionEnable>();
            instatnceList.Add(new DistributionVoucherDIEnable());
            instatnceList.Add(new RunShopLineCardDIEnable());

            instatnceList.Add(new RunShopAnalysisRptDIEnable());
            instatnceList.Add(new RunShopDetailRptDIEnable());
            instatnceList.Add(new RRADIEnable());
            instatnceList.Add(new StockSalesReportDIEnable());
            instatnceList.Add(new DistributionDetailRptDIEnable());
            instatnceList.Add(new DistributionSumRptDIEnable());
            instatnceList.Add(new DistributionSummaryAnalysisRptDIEnable());
            instatnceList.Add(new StockSalesAnalysisRptDIEnable());

        }
    }
}
