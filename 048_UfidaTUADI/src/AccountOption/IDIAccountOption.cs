using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.AccountOption
{
    /// <summary>
    /// 账套选项业务处理的接口
    /// </summary>
    public interface IDIAccountOption
    {
        #region IDIAccountOption 成员

        /// <summary>
        /// 账套参数： 二维条码
        /// </summary>
        void BarCodeOperator(AbstractOperator o);


        /// <summary>
        /// 账套参数： 汇率精度 
        /// </summary>
        void ChangeRatePrecisionOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数：  是否启用当前工作流
        /// </summary>
        void ConcreteSAWorkflowControl(AbstractOperator o);

        /// <summary>
        /// 账套参数： 常用兑换币种
        /// </summary>
        void CurrencyOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数： 汇率
        /// </summary>
        void ExchangRateOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数： 启用存货分类
        /// </summary>
        void InventoryClassOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数： 要货预测运算提前期
        /// </summary>
        void PurchaseDemandAnalyseOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数： 启用多营销组织 
        /// </summary>
        void MultiMarketingOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数：  启用多计量（多计量换算率剩余使用数量保留位数）
        /// </summary>
        void MultiUnitOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数：  启用往来单位分类
        /// </summary>
        void PartnerClassOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数：  单价精度
        /// </summary>
        void PricePrecisionOperato(AbstractOperator o);
        
        /// <summary>
        /// 账套参数： 价格集成
        /// </summary>
        void PriceIntegerationOperator(AbstractOperator o);

        /// <summary>
        /// 账套参数： 启用项目分类
        /// </summary>
        void ProjectClassOperator(AbstractOperator o);


        /// <summary>
        /// 账套参数： 数量精度
        /// </summary>
        void QuantityPrecisionOperator(AbstractOperator o);

        #endregion
    }
}
