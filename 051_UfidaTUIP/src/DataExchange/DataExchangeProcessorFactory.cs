/*
 * Chooses the data exchange processor for a voucher from the central XML configuration. It looks
 * for the DataExchange element under SubSystem/Module whose voucherName attribute matches. It then
 * loads the type named in that element's className attribute from this assembly and creates it
 * with its parameterless constructor.
 */
using System;
using System.Xml;

using Ufida.T.UIP.Util;
using Ufida.T.EAP.DataStruct.Attribute;

namespace Ufida.T.UIP.DataExchange
{
    public class DataExchangeProcessorFactory
    {
        /// <summary>
        /// 获取数据交换处理器
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static Facade.IDataExchange GetProcessor(string voucherName)
        {
            XmlElement root = ConfigManager.Root;
            // Example: voucher name "SaleOrder" gives
            // SubSystem/Module/DataExchange[@voucherName='SaleOrder']. SelectSingleNode uses only
            // the first match.
            string xpath = "SubSystem/Module/DataExchange[@voucherName='" + voucherName + "']";
            XmlNode node = root.SelectSingleNode(xpath);
            if (node != null)
            {
                string className = node.Attributes["className"].Value;
                string moduleName = node.Attributes["moduleName"].Value; 
                DataExchangeProcessorFactory factory = new DataExchangeProcessorFactory();
                // Assembly.GetType needs the full type name and searches only the assembly that
                // holds this factory.
                Type type = factory.GetType().Assembly.GetType(className);
                if (type != null)
                {
                    object processor = Activator.CreateInstance(type);
                    if (processor != null)
                    {
                        return (Facade.IDataExchange)processor;
                    }
                }                     
            }
            else
            {
                // A missing configuration entry and an unresolvable type raise plain Exceptions
                // with different messages.
                throw new Exception("获取此单据："+voucherName+"　的数据交换处理器时出错，或者没有为它配置数据交换处理器");
            }
            throw new Exception("获取此单据："+voucherName+"　的数据交换处理器时出错，未找到配置的数据交换处理器类型");
        }
    }
}
