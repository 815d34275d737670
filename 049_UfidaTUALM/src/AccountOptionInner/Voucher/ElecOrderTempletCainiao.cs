/*
 * Clears the seller memo fields of every row in LM_ElecOrderTempletCainiao during logistics option
 * post-processing. It uses the same base-flag setup as DeliverTool, keyed to the logistics-enabled
 * option.
 */
using Ufida.T.SCM.Base;
using Ufida.T.SCM.BusinessApplication;
using Ufida.T.UA.LM.BusinessApplication.ProcurementDelivery;

namespace Ufida.T.UA.LM.AccountOptionInner.Voucher
{
    /// <summary>
    /// 菜鸟订单模板处理业：配电子面单关闭后，菜鸟订单模板需要清空备注内容
    /// </summary>
    internal class ElecOrderTempletCainiao : AbstractBusinessProcessor
    {
        /// <summary>
        /// optionParam and changeParam are assigned first because the base-flag methods read them.
        /// </summary>
        public ElecOrderTempletCainiao(OptionParam optionParam, System.Collections.Generic.List<string> changeParamList)
        {
            this.optionParam = optionParam;
            this.changeParam = new ChangedParam(changeParamList);
            this.businessParam.basicIsShow = this.BasicIsShow();
            this.businessParam.basicNeedSet = this.BasicNeedSet();
        }

        /// <summary>
        /// 基础选项是否显示
        /// </summary>
        /// <returns></returns>
        protected override bool BasicIsShow()
        {
            return optionParam.isLMEnable;
        }

        /// <summary>
        /// 基础选项是否变更
        /// </summary>
        /// <returns></returns>
        protected override bool BasicNeedSet()
        {
            return changeParam.isLMEnable;
        }

        /// <summary>
        /// 特定执行流程
        /// </summary>
        protected override void SpecificExecute()
        {
            // There is no WHERE clause, so sellermemo and sellermemoids become NULL on all rows,
            // and the session is opened and closed just for this statement.
            string sql = "UPDATE dbo.LM_ElecOrderTempletCainiao SET sellermemo=NULL,sellermemoids=NULL";
            dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            dbsession.executeNonQuery(sql);
            dbsession.close();
        }
    }
}
