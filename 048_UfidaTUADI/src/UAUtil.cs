/*
 * Gathers DI component instances for the system-management layer. SMUtil uses reflection over this
 * assembly to find classes named after a given prefix plus one of four voucher suffixes, and
 * instantiates those that exist. Two properties build fresh collections: audit processors keyed by
 * voucher type, and account option handlers.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption.SMOperatorProcessor;
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using System;
using System.Collections.Generic;

namespace Ufida.T.UA.DI
{
    /// <summary>
    /// UA同业数据管理工具类
    /// </summary>
    internal class UaUtil
    {
        public static IList<object> SMUtil(string common, object para)
        {
            IList<object> list = new List<object>();
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Results follow this order. A name that resolves to no type is skipped, so the
            // returned list can hold zero to four objects.
            var voucherNames = new string[] { "DistributionVoucher","RRA","StockRequest","StockSalesReport"};
            object[] args = new object[] { para };
            // A null para selects the parameterless constructor. Otherwise a constructor taking
            // one argument that matches para is required, and Activator throws if none fits.
            if (para == null)
            {
                args = null;
            }
            foreach (var voucherName in voucherNames)
            {
                // The full type name is built by concatenation. With common "Ns.Operator" the
                // lookups are "Ns.OperatorForDistributionVoucher", "Ns.OperatorForRRA" and so on,
                // so common must include the namespace.
                var type = assembly.GetType(common+"For"+voucherName);
                if(type!=null)
                {
                    object operatorObj = null;
                    try
                    {
                        if (args == null)
                        {
                            operatorObj = Activator.CreateInstance(type);
                        }
                        else
                        {
                            operatorObj = Activator.CreateInstance(type, args);
                        }
                    }
                    catch (Exception)
                    {

                        // Construction errors are rethrown with their original stack, so one
                        // failing class aborts the whole call.
                        throw;
                    }
                    if(operatorObj!=null)
                    {
                        list.Add(operatorObj);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 审核操作类字典，key:单据类型
        /// </summary>
        public static Dictionary<string, AuditProcessor.IDIAuditProcessor> AuditProcessInstanceDic {
            // Each get builds a new dictionary with new processors, so callers can change the
            // result without affecting later reads. An unknown key throws KeyNotFoundException on
            // the indexer.
            get {
                return new Dictionary<string, AuditProcessor.IDIAuditProcessor>
                {
                    //备货请求单
                    {"DI15",new AuditProcessor.StockRequestAuditProcessor()},
                    //订销单
                    {"DI20",new AuditProcessor.DistributionAuditProcessor()},
                    //门店报货单
                    {"DI25",new AuditProcessor.StockSalesReportAuditProcessor()}
                };
            }
        }
        /// <summary>
        /// 账套选项处理类集合
        /// </summary>
        public static List<AccountOption.IDIAccountOption> AccountOptionInstanceList {
            // Each get also creates a new list of new handler instances, in the order written
            // below.
            get {
                return new List<AccountOption.IDIAccountOption>
                {
                    //门店报货单操作类
                    new AccountOption.Operator.Voucher.StockSalesReportOperator(),
                    //备货请求单操作类
                    new AccountOption.Operator.Voucher.StockRequestOperator(),
                    //订销单操作类
                    new AccountOption.Operator.Voucher.DistributionVoucherOperator(),
                    //补货单操作类
                    new AccountOption.Operator.RRAOperator(),
                    //订销明细表操作类
                    new AccountOption.Operator.Report.DistributionDetailRpt(),
                    //订销汇总表操作类
                    new AccountOption.Operator.Report.DistributionSumRpt(),
                    new AccountOption.Operator.Report.StockRequestDetailRpt(),
                    new AccountOption.Operator.Report.StockRequestSumRpt(),
                    new AccountOption.Operator.Report.StockRequestExecuteRpt(),
                    new AccountOption.Operator.Report.StockSalesAnalysisRpt(),
                    new AccountOption.Operator.Report.DistributionSummaryAnalysisRpt(),
                    //报货明细表操作类
                    new AccountOption.Operator.Report.StockSalesDetailRpt(),
                    //终端销售分析表操作类
                    new AccountOption.Operator.Report.TerminalSaleAnalysisRpt(),
                    // 门店经营分析表
                    new AccountOption.Operator.Report.RunShopAnalysisRpt(),
                    // 门店经营明细表
                    new AccountOption.Operator.Report.RunShopDetailRPT(),
                    //门店经营
                    new AccountOption.Operator.Voucher.RunShopOperator()
                };
            }
        }

    }
}
