/*
 * Static shortcut that sends every serialize and deserialize call to the shared serializer from
 * RestSerializerFactory.
 */
using System;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 按缺省序列化器(JSON)序列化/反序列化
    /// </summary>
    public class RestSerializer
    {
        public static string Serialize(object obj)
        {
            return RestSerializerFactory.GetDefaultRestSerializer().Serialize(obj);
        }

        public static object DeSerialize(string obj, Type targetType)
        {
            return RestSerializerFactory.GetDefaultRestSerializer().DeSerialize(obj, targetType);
        }
    }
}
