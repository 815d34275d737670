/*
 * Holds paired validators and operators for account options. Each validator acts only when the
 * option moves to Added: it counts rows or reads metadata properties, and either throws a
 * BusinessException with an error code to stop the change or returns true. Each operator builds a
 * handler list in its constructor, passes itself to every handler's eight ...Operator methods, and
 * clears the current user's privilege cache. Its Operate runs the base step, then each handler's
 * Operate, then the cache clear. The RE, StdIERP and ST operators also send SQL through
 * SetOptionOperatorSql to switch the DI15 voucher type and the stock-request business operations
 * on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.UA.DI.FunctionEnable.DIEnable.Report;
using Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher;
using Ufida.T.UA.DI.FunctionEnable.REEnable.Report;

namespace Ufida.T.UA.DI.FunctionEnable
{
    /// <summary>
    /// Guards the Added transition against existing data. Validate either returns true or throws;
    /// it never returns false.
    /// </summary>
    public class DIValidator : IOptionValidator
    {

        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // Any status other than Added passes without a query.
            if (dataStatus == DataStatus.Added)
            {
                // Runs first, so any row in the table that StockSalesReportDTO maps to stops the
                // change with DI25 before the rule check below is reached.
                VaildateVoucher("StockSalesReportDTO", "DI25");

                StringBuilder sql = new StringBuilder();
                // Counts customer rule-set rows whose CustomerReplenishmentRule is one of three
                // fixed values written as literals in the SQL text.
                sql.AppendLine(" select count(*) from DI_RRARuleSet_Customer where CustomerReplenishmentRule in (");
                sql.AppendLine(@" '1684',");
                sql.AppendLine(@" '1683',");
                sql.AppendLine(@" '1682'");
                sql.AppendLine(@" )");
                object value = DBSessionFactory.getDBSession().findValue(sql.ToString());
                // findValue returns an object, and Convert.ToInt32 turns a null result into 0.
                // Only a count of one or more throws DI00004.
                if (Convert.ToInt32(value) > 0)
                {
                    throw new BusinessException("DI00004");
                }
            }
            // Reached for every non-Added status, and for Added when neither check threw.
            return true;
        }
        /// <summary>
        /// 校验是否有单据生成
        /// </summary>
        /// <returns></returns>
        public bool VaildateVoucher(String dtoName, string errorcode)
        {
            // The table name comes from the ORM mapping of the DTO name rather than from a
            // literal.
            string tname = ORM.getTableName(dtoName);
            // The always-true 1=1 condition counts every row, so a single row is enough to throw
            // with the given error code. An empty table returns true, and no path returns false.
            if (DBSessionFactory.getDBSession().getCount(tname, "1=1") > 0)
            {
                throw new BusinessException(errorcode);
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Works like DIEnableOperator but adds no MenuCode or MenuTreeVisibilityByID entries.
    /// </summary>
    public class PSEnableOperator : AbstractOperator
    {
        /// <summary>
        /// Set by InitInstanceList from the constructor and null before that call.
        /// </summary>
        List<IDIFunctionEnable> instatnceList;

        public PSEnableOperator()
        {
            // The list must exist before the ForEach below, or that call throws on a null list.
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
        /// Handlers run after the base step and in list order. The cache clear comes last, so it
        /// follows all of them.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            instatnceList.ForEach(o =>
            {
                o.Operate(accountInfoDTO, dataStatus);
            });
            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }
        }

        private void InitInstanceList()
        {

            // Seven handlers in this order: three from the PSEnable.Voucher namespace, then four
            // whose names end in RptPSEnable.
            instatnceList = new List<IDIFunctionEnable>();
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher.StockRequestPSEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher.RRAPSEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher.DistributionVoucherPSEnable());

            instatnceList.Add(new StockRequestExecuteRptPSEnable());
            instatnceList.Add(new StockRequestDetailRptPSEnable());
            instatnceList.Add(new StockRequestSumRptPSEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.PSEnable.Report.DistributionDetailRptPSEnable());
        }
    }
    /// <summary>
    /// 订货模块的审核
    /// </summary>
    public class PSValidator : IOptionValidator
    {


        /// <summary>
        /// Stops the Added transition with DI_UA_RunShopDI when run-shop data exists or the
        /// UseRunShop property is on. All three conditions share that one error code.
        /// </summary>
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Added)
            {

                int rashopLineCount = 0;
                int runshopRecordnt = 0;

                // Only lines flagged isCurrent = 1 are counted here, while every DI_RunShopRecord
                // row is counted below.
                string sql1 = "select count(1) from DI_RunShopLine where isCurrent =1";
                object value = DBSessionFactory.getDBSession().findValue(sql1);
                rashopLineCount = Convert.ToInt32(value);

                string sql2 = "select COUNT(1) from DI_RunShopRecord ";
                object value2 = DBSessionFactory.getDBSession().findValue(sql2);
                runshopRecordnt = Convert.ToInt32(value2);

                // Either count alone is enough to throw. For example, 0 current lines and 3
                // records still fails.
                if (rashopLineCount > 0 || runshopRecordnt > 0)
                {
                    throw new BusinessException("DI_UA_RunShopDI");
                }

                // Checked even when both tables are empty. The value is compared with the string
                // "1", so any other value, or null, passes.
                if (MetaDataProcessor.GetProperty("APP", "UseRunShop") == "1")
                {
                    throw new BusinessException("DI_UA_RunShopDI");
                }
            }
            return true;

        }
    }

    /// <summary>
    /// Besides the shared handler pattern, Operate places the DI3540 menu and toggles the
    /// stock-request settings based on the current function flags.
    /// </summary>
    public class REEnableOperator : AbstractOperator
    {
        List<IDIFunctionEnable> instatnceList;

        public REEnableOperator()
        {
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

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // The base step and all twelve handlers run before any of the SQL below.
            base.Operate(accountInfoDTO, dataStatus);
            instatnceList.ForEach(o =>
            {
                o.Operate(accountInfoDTO, dataStatus);
            });

            ServiceFactory.getService();
            Ufida.T.EAP.Domains.EnumItem enumitem = new Ufida.T.EAP.Domains.EnumItem();
            List<string> enums = new List<string>();
            enums.Add("2136");
            SetEnumItemVisibleByIDPara visibleby = new SetEnumItemVisibleByIDPara();
            visibleby.SetEnumItems(enums.ToArray());


            // Read from the business context's account info, separately from the SCMOption checks
            // on the next lines.
            bool isDistribution = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            //如果是连锁采购，则上移到采购管理下，反之则放到分销下
            bool isReorNewRE = Ufida.T.SCM.Base.SCMOption.IsFunctionEnableREorNewRE() ||
                               Ufida.T.SCM.Base.SCMOption.IsOpenBCRetailStatus();

            // The placeholders are {0} for a prefix, {1} for the parent menu code and {2} for
            // visibility. With DI, DI35 and 1, this sets SupMenuID to DI35, inID to 'DI_DI35_'
            // plus Code (DI_DI35_DI3540 for this row), and Visibility to 1.
            string sql2 = "update EAP_Menu set SupMenuID = '{1}',inID = '{0}_'+'{1}_' + Code,Visibility = '{2}' where Code = 'DI3540'";
            // Distribution takes precedence when both flags are true, so the RE45 placement
            // applies only when Distribution is off.
            if (isDistribution)
            {
                SetOptionOperatorSql(string.Format(sql2, "DI", "DI35", "1"));
            }
            else if (isReorNewRE)
            {
                SetOptionOperatorSql(string.Format(sql2, "RE", "RE45", "1"));
            }
            else
            {
                // When neither flag is set, the menu is hidden but keeps its current SupMenuID and
                // inID.
                SetOptionOperatorSql("update EAP_Menu set Visibility='0' where Code = 'DI3540' ");
            }


            //如果是(出库管理为Std或者分销参数开着)且零售参数开着则开启存货代码及类别卡片单据设置下的订货申请单显示
            string vouchType = string.Empty;
            string busoperation = string.Empty;
            // Stays false unless the enabling branch below sets it. It then becomes the flag
            // passed for AskGoodsExpire.
            bool StockRequestIsIssystem = false;

            //如果是(出库管理为Std或者分销参数开着)且零售参数开着，则开启存代卡片设置多单据类型设置下的订货申请单维度
            //存且、存代变化
            bool isEnableREorNewRE = isReorNewRE;
            bool isEnableStdIERP = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("StdIERP");
            bool isEnableChainStock = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");
            // & and | are the non-short-circuit forms; this changes nothing here because all three
            // values are already computed. For example, RE or NewRE on with StdIERP off and Stock
            // off gives false, while Stock on alone gives true.
            if ((isEnableREorNewRE & isEnableStdIERP) | isEnableChainStock)
            {
                // In the enabling branch, coding for voucher type DI15 becomes visible.
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=1  WHERE code='DI15'";
                // Targets two groups of EAP_BusOperation rows: SelectStockRequest children of the
                // DI20 Select operation, and AssociateStockRequest children of the DI20
                // AssociateInfo operation. This branch sets issystem to 0 on both groups.
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=0 WHERE id IN
                                                   (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                // True only in this branch, paired with the issystem=0 update above.
                StockRequestIsIssystem = true;
            }
            else
            {
                // The disabling branch updates the same rows, setting isCodingVisible to 0 and
                // issystem to 1.
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=0  WHERE code='DI15'";
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=1 WHERE id IN
                                                (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                StockRequestIsIssystem = false;
            }
            // Both statements are sent on every call to Operate, whichever branch was taken, so
            // the settings are rewritten each time.
            SetOptionOperatorSql(vouchType);
            SetOptionOperatorSql(busoperation);
            // The flag passed for AskGoodsExpire is true only after the enabling branch, so the
            // option follows the same condition as the two updates.
            Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.SetAccoutOptionVisibility(new List<string>() { "AskGoodsExpire" }, StockRequestIsIssystem);


            // The cache clear runs after all SQL calls, and only when a user is on the current
            // context.
            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }
        }

        private void InitInstanceList()
        {

            instatnceList = new List<IDIFunctionEnable>();
            instatnceList.Add(new DistributionVoucherREEnable());
            instatnceList.Add(new StockRequestREEnable());
            instatnceList.Add(new RRAREEnable());
            instatnceList.Add(new DistributionDetailRptREEnable());
            instatnceList.Add(new DistributionSumRptREEnable());
            instatnceList.Add(new DistributionSummaryAnalysisRptREEnable());
            instatnceList.Add(new StockSalesAnalysisRptREEnable());
            instatnceList.Add(new RunShopLineCardREEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher.RunShopRecordSearchListREEnable());
            instatnceList.Add(new RunShopDetailRptREEnable());
            instatnceList.Add(new RunShopAnalysisRptREEnable());
            instatnceList.Add(new TerminalSaleAnalysisRptREEnable());
        }
    }
    /// <summary>
    /// 连锁采购模块的审核
    /// </summary>
    public class REValidator : IOptionValidator
    {
        /// <summary>
        /// Checks the stock-request table only when the SM property StdIERP equals "1". Otherwise
        /// Added passes.
        /// </summary>
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Added)
            {

                bool isDistribution = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
                //订货单删除监控
                if (MetaDataProcessor.GetProperty("SM", "StdIERP") == "1")
                {
                    // Any row in the table that StockRequestDTO maps to throws ST1030.
                    VaildateVoucher("StockRequestDTO", "ST1030");
                }
            }
            // Returned for non-Added statuses and whenever the property check skips the table
            // count.
            return true;
        }

        /// <summary>
        /// 校验是否有单据生成
        /// </summary>
        /// <returns></returns>
        public bool VaildateVoucher(String dtoName, string errorcode)
        {
            // Same check as in DIValidator: one row throws, and an empty table returns true.
            string tname = ORM.getTableName(dtoName);
            if (DBSessionFactory.getDBSession().getCount(tname, "1=1") > 0)
            {
                throw new BusinessException(errorcode);
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Runs the shared handler pattern with a single handler, then applies the same DI15 and
    /// stock-request toggle as REEnableOperator.
    /// </summary>
    public class StdIERPEnableOperator : AbstractOperator
    {
        List<IDIFunctionEnable> instatnceList;

        public StdIERPEnableOperator()
        {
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
        /// Unlike REEnableOperator, this Operate does not touch the DI3540 menu.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            instatnceList.ForEach(o =>
            {
                o.Operate(accountInfoDTO, dataStatus);
            });

            string vouchType = string.Empty;
            string busoperation = string.Empty;
            bool isissystem = false;
            //如果出库参数开着，则开启存且存代下的订货申请单设置及操作控制
            //存且、存代变化
            bool isDistribution = Ufida.T.SCM.Base.SCMOption.IsFunctionEnableREorNewRE() || Ufida.T.SCM.Base.SCMOption.IsOpenBCRetailStatus();
            // Here isDistribution holds the IsFunctionEnableREorNewRE or IsOpenBCRetailStatus
            // result, not the Distribution function flag that REEnableOperator reads.
            bool isStdIERP = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("StdIERP");
            bool isChainStock = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");
            // Same condition as in REEnableOperator: true when Stock is on, or when both
            // isDistribution and isStdIERP are on.
            if ((isDistribution & isStdIERP) | isChainStock)
            {
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=1  WHERE code='DI15'";
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=0 WHERE id IN
                                                   (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                isissystem = true;
            }
            else
            {
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=0  WHERE code='DI15'";
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=1 WHERE id IN
                                                   (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                isissystem = false;
            }
            // Both statements run whichever branch was chosen.
            SetOptionOperatorSql(vouchType);
            SetOptionOperatorSql(busoperation);
            // isissystem is true only after the enabling branch, paired with its issystem=0
            // update.
            Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.SetAccoutOptionVisibility(new List<string>() { "AskGoodsExpire" }, isissystem);


            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }
        }

        /// <summary>
        /// The list holds one handler only.
        /// </summary>
        private void InitInstanceList()
        {
            instatnceList = new List<IDIFunctionEnable>();
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.StdIERPEnable.Voucher.StockRequestStdIERPEnable());
        }
    }

    /// <summary>
    /// Uses the same Operate body as StdIERPEnableOperator, with three handlers in its list.
    /// </summary>
    public class STEnableOperator : AbstractOperator
    {
        List<IDIFunctionEnable> instatnceList;

        public STEnableOperator()
        {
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

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            instatnceList.ForEach(o =>
            {
                o.Operate(accountInfoDTO, dataStatus);
            });

            string vouchType = string.Empty;
            string busoperation = string.Empty;
            bool isissystem = false;
            //如果出库参数开着，则开启存且存代下的订货申请单设置及操作控制
            //存且、存代变化
            bool isDistribution = Ufida.T.SCM.Base.SCMOption.IsFunctionEnableREorNewRE() || Ufida.T.SCM.Base.SCMOption.IsOpenBCRetailStatus();
            bool isStdIERP = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("StdIERP");
            bool isChainStock = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");
            // The condition and SQL match StdIERPEnableOperator, so for the same flags either
            // operator leaves DI15 and the stock-request operations in the same state.
            if ((isDistribution & isStdIERP) | isChainStock)
            {
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=1  WHERE code='DI15'";
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=0 WHERE id IN
                                                   (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                isissystem = true;
            }
            else
            {
                vouchType = @"UPDATE dbo.SM_VoucherType SET isCodingVisible=0  WHERE code='DI15'";
                busoperation = @"UPDATE dbo.EAP_BusOperation SET issystem=1 WHERE id IN
                                                   (select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='Select')
                                                       and OperationName in ('SelectStockRequest')
                                                 union all
                                                    select ID from EAP_BusOperation where 
                                                           ParentID in (select ID from EAP_BusOperation where Code='DI20' and OperationName='AssociateInfo')
                                                       and OperationName in ('AssociateStockRequest')
                                                    )";
                isissystem = false;
            }
            SetOptionOperatorSql(vouchType);
            SetOptionOperatorSql(busoperation);
            Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.SetAccoutOptionVisibility(new List<string>() { "AskGoodsExpire" }, isissystem);


            IUser asyncTestModel = TPContext.Current.User;
            if (asyncTestModel != null)
            {
                IPrivilegeCacheService service = ServiceFactory.getService<IPrivilegeCacheService>();
                service.ClearPrivilegeCache(asyncTestModel.DataSource);
            }
        }

        /// <summary>
        /// Two handlers from STEnable.Voucher, then one from STEnable.Report.
        /// </summary>
        private void InitInstanceList()
        {
            instatnceList = new List<IDIFunctionEnable>();
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.STEnable.Voucher.StockRequestSTEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.STEnable.Voucher.DistributionSTEnable());
            instatnceList.Add(new Ufida.T.UA.DI.FunctionEnable.STEnable.Report.DistributionDetailRptSTEnable());
        }
    }
    /// <summary>
    /// 零售模块的审核
    /// </summary>
    public class STValidator : IOptionValidator
    {
        /// <summary>
        /// Unlike REValidator, the stock-request table check here has no property condition.
        /// </summary>
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            // Order decides the error code: existing stock-request rows throw ST1030 before the
            // App_lanmeria_SmartReplenish property is read, so DI00003 appears only when that
            // table is empty.
            if (dataStatus == DataStatus.Added)
            {

                //订单参数监控
                VaildateVoucher("StockRequestDTO", "ST1030");

                //若上使用智能补货，不允许启用订货
                if (MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish") == "1")
                {
                    // Thrown when that APP property equals "1"; any other value, or null, passes.
                    throw new BusinessException("DI00003");
                }
            }
            // Reached for non-Added statuses, and for Added when both checks passed.
            return true;
        }

        /// <summary>
        /// 校验是否有单据生成
        /// </summary>
        /// <returns></returns>
        public bool VaildateVoucher(String dtoName, string errorcode)
        {
            // Same body as the other two VaildateVoucher methods: one row throws, and an empty
            // table returns true.
            string tname = ORM.getTableName(dtoName);
            if (DBSessionFactory.getDBSession().getCount(tname, "1=1") > 0)
            {
                throw new BusinessException(errorcode);
            }
            else
            {
                return true;
            }
        }
    }
}
