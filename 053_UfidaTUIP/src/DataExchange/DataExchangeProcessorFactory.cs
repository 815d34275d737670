/*
 * Maps a voucher name to its data-exchange processor. It looks up a DataExchange element under
 * SubSystem/Module in the configuration root and creates the type named by its className through
 * reflection on this assembly. A missing element and an unresolvable type both end in an
 * exception, each with its own message.
 */
using System;
using System.Xml;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.DataExchange.Facade;

namespace Ufida.T.UIP.DataExchange
{
    /// <summary>
    /// 数据交换处理器工厂类
    /// </summary>
    public class DataExchangeProcessorFactory 
    {
        /// <summary>
        /// 根据单据名称，返回对应的数据交换接口
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <returns>数据交换接口</returns>
        public static IDataExchange GetProcessor(string voucherName)
        {
            XmlElement root = ConfigManager.Root;
            string nodePath = "SubSystem/Module/DataExchange[@voucherName='" + voucherName + "']";
            XmlNode node = root.SelectSingleNode(nodePath);
            if (node != null)
            {
                // Both attributes are required; if one is missing, the indexer returns null and
                // reading Value throws.
                string className = node.Attributes["className"].Value;
                string moduleName = node.Attributes["moduleName"].Value;
                DataExchangeProcessorFactory processorFac = new DataExchangeProcessorFactory();
                var processorAssem = processorFac.GetType().Assembly;
                // The class name is resolved only within the assembly that holds this factory, so
                // it must be the namespace-qualified name of a type defined there.
                var FullType = processorAssem.GetType(className);
                if (FullType != null)
                {

                    var processorInstance = Activator.CreateInstance(FullType);

                    if (processorInstance != null)
                    {
                        // The cast throws InvalidCastException if the configured type does not
                        // implement IDataExchange.
                        return (IDataExchange)processorInstance;
                    }
                }
            }
            else
            {
                throw new Exception("获取此单据：" + voucherName + "　的数据交换处理器时出错，或者没有为它配置数据交换处理器");
            }
            throw new Exception("获取此单据：" + voucherName + "　的数据交换处理器时出错，未找到配置的数据交换处理器类型");
        }
    }
}
