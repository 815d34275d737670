namespace Ufida.T.UIP.DataExchange.Facade
{
    /// <summary>
    /// 数据交换工厂
    /// </summary>
    public class DataExchangeFactory
    {
        /// <summary>
        /// 获取数据交换服务
        /// </summary>
        /// <returns>数据交换服务</returns>
        public static IDataExchange GetDataExchangeService()
        {
            return new DataExchangeService();
        }
    }
}
