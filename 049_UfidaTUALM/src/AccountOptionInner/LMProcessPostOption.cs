/*
 * Runs logistics option post-processing. It builds the current option parameters, then executes a
 * delivery-tool processor and an electronic-order template processor in that order, each given the
 * same list of changed option names.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Logging;
using Ufida.T.SCM.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.UA.LM.AccountOptionInner.Voucher;

namespace Ufida.T.UA.LM.AccountOptionInner
{
    /// <summary>
    /// 会计期间启用操作所触发的业务对象数据对象建立
    /// </summary>
    public class LMProcessPostOption : AbstractBatchOperator, IProcessPostOption
    {
        /// <summary>
        /// Static, so one logger is shared by all instances and calls.
        /// </summary>
        private static ILog log = LogManager.GetLogger("AccountOptionService");

        /// <summary>
        /// 单据处理
        /// </summary>
        /// <param name="changeParamList">待变更选项</param>
        public void Execute(List<string> changeParamList)
        {
            // Callers that already hold an OptionParam can use the overload below directly.
            OptionParam currentOptionParam = ProcessOptionHelper.InitializeOptionParam(); 
            this.Execute(currentOptionParam, changeParamList);
        }

        public void Execute(OptionParam currentOptionParam, List<string> changeParamList)
        {
            List<AbstractBusinessProcessor> bpList = new List<AbstractBusinessProcessor>();

            //托运到票
            bpList.Add(new DeliverTool(currentOptionParam, changeParamList));

            //添加菜鸟订单电子面单配置
            bpList.Add(new ElecOrderTempletCainiao(currentOptionParam, changeParamList));

            // Processors run in list order, so DeliverTool's database changes come before the
            // template cleanup.
            foreach (AbstractBusinessProcessor bp in bpList)
            {
                try
                {
                    bp.Execute();
                }
                catch (Exception ex)
                {
                    log.Warn(ex.Message + " Trace:" + ex.StackTrace);
                    // The bare throw keeps the original stack trace, and no later processor in the
                    // list runs after a failure.
                    throw;
                }
            }
        }
    }
}
