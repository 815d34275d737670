/*
 * Reacts to changed account options. OptionParam snapshots current option values, ChangedParam
 * records which option names this change touched, and a processor subclass supplies
 * SpecificExecute for AbstractBusinessProcessor.Execute to run.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using Ufida.T.SCM.Base;

namespace Ufida.T.SCM.BusinessApplication
{
    /// <summary>供应链选项的当前值（eap_accInformation）</summary>
    public class OptionParam
    {
        /// <summary>
        /// Each field reads its option once, at construction. Only the exact value "1" counts as
        /// on, unlike SCMOption.GetBoolAccValue, which also accepts "true".
        /// </summary>
        public bool isLMEnable = SCMOption.GetAccValue("SM", "LM") == "1", isSASeparateFlow = SCMOption.GetAccValue("SA", "SAWorkflow") == "1",
            LMDeliverFromSaleOrder = SCMOption.GetAccValue("LM", "LMDeliverFromSaleOrder") == "1", LMDeliverFromSaleDeliver = SCMOption.GetAccValue("LM", "LMDeliverFromSaleDeliver") == "1",
            LMDeliverFromSaleDispatch = SCMOption.GetAccValue("LM", "LMDeliverFromSaleDispatch") == "1";
    }

    /// <summary>这次改变了哪些选项（按名）</summary>
    public class ChangedParam
    {
        public bool isLMEnable, isSASeparateFlow, lMDeliverFromSaleOrder, lMDeliverFromSaleDeliver, lMDeliverFromSaleDispatch, IsMarkDeliveryInUse, LMUnInstall;

        /// <summary>
        /// Names are matched exactly and case-sensitively; option "LM" sets isLMEnable and
        /// "SAWorkflow" sets isSASeparateFlow. A null list throws.
        /// </summary>
        public ChangedParam(List<string> changeParamList)
        {
            isLMEnable = changeParamList.Contains("LM"); isSASeparateFlow = changeParamList.Contains("SAWorkflow");
            lMDeliverFromSaleOrder = changeParamList.Contains("LMDeliverFromSaleOrder"); lMDeliverFromSaleDeliver = changeParamList.Contains("LMDeliverFromSaleDeliver");
            lMDeliverFromSaleDispatch = changeParamList.Contains("LMDeliverFromSaleDispatch"); IsMarkDeliveryInUse = changeParamList.Contains("IsMarkDeliveryInUse");
            LMUnInstall = changeParamList.Contains("LMUnInstall");
        }
    }

    public class BusinessParam
    {
        public bool basicIsShow, basicNeedSet;
    }

    public static class ProcessOptionHelper
    {
        /// <summary>
        /// Builds a new snapshot on each call, so it reflects the options as stored at that moment.
        /// </summary>
        public static OptionParam InitializeOptionParam() { return new OptionParam(); }
    }

    /// <summary>选项改变后的一个业务处理：模块已启用（basicIsShow）或这次改变涉及它（basicNeedSet）时 SpecificExecute</summary>
    public abstract class AbstractBusinessProcessor
    {
        protected OptionParam optionParam;
        protected ChangedParam changeParam;
        protected BusinessParam businessParam = new BusinessParam();
        protected DBSession dbsession;

        protected abstract bool BasicIsShow();
        protected abstract bool BasicNeedSet();
        protected abstract void SpecificExecute();

        public void Execute()
        {
            // The businessParam flags start false, and Execute reads only them, so SpecificExecute
            // runs only after something sets one.
            if (businessParam.basicIsShow || businessParam.basicNeedSet) SpecificExecute();
        }
    }

    public abstract class AbstractBatchOperator
    {
    }

    public interface IProcessPostOption
    {
        void Execute(List<string> changeParamList);
    }
}
