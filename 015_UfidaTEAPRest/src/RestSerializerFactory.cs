/*
 * Holds one process-wide JSON serializer built on Newtonsoft.Json and gives the same instance to
 * every caller.
 */
using System;
using Newtonsoft.Json;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 序列化器工厂，缺省为JSON序列化器
    /// </summary>
    public class RestSerializerFactory
    {
        private static IRestSerializer _defaultRestSerializer = new JsonRestSerializer();

        public static IRestSerializer GetDefaultRestSerializer()
        {
            return _defaultRestSerializer;
        }

        private class JsonRestSerializer : IRestSerializer
        {
            /// <summary>
            /// Reference loops are ignored, so an object graph that points back to itself is
            /// written without the looping property instead of failing.
            /// </summary>
            private JsonSerializerSettings _settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

            public string Serialize(object obj)
            {
                return JsonConvert.SerializeObject(obj, _settings);
            }

            public object DeSerialize(string obj, Type targetType)
            {
                return JsonConvert.DeserializeObject(obj, targetType, _settings);
            }
        }
    }
}
