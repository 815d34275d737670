/*
 * Turns an object graph into a JSON string by hand. Serialize creates a fresh JsonHelper whose
 * buffer collects the output. PSerialize picks a converter by the object's exact runtime type,
 * sends any IList to the list converter, and otherwise writes each public, non-indexed instance
 * property as a key with its recursively serialized value. The dictionary and list converters call
 * Serialize again for each element, so every nested value gets its own helper and buffer. Strings
 * are escaped with JavaScriptStringEncode, and dates are formatted through TPDateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 序列化对象为Json格式的工具类，通过该工具类，简单对象可以转换为Json
    /// </summary>
    internal class JsonHelper
    {
        /// <summary>
        /// 将obj序列化为Json对象
        /// </summary>
        /// <param name="obj">要序列化的对象</param>
        /// <returns>序列化后的字符串</returns>
        internal static string Serialize(object obj)
        {
            // Using a new instance for each call keeps the buffers apart, which is what lets
            // converters call Serialize recursively.
            JsonHelper helper = new JsonHelper();
            helper.PSerialize(obj);
            return helper.ToString();
        }

        /// <summary>
        /// Output buffer: PSerialize and CustomSerialize only append to it, and ToString returns
        /// its whole content.
        /// </summary>
        StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Converter table keyed by exact type, filled in the constructor.
        /// </summary>
        Dictionary<Type, IConverter> dic = new Dictionary<Type, IConverter>();

        /// <summary>
        /// The lookup is by exact runtime type, so subclasses and unregistered numeric types
        /// do not match any entry.
        /// </summary>
        internal JsonHelper()
        {
            dic.Add(typeof(System.String), new StringConverter());
            dic.Add(typeof(System.DateTime), new DateTimeConverter());
            dic.Add(typeof(System.Boolean), new PrimitiveConverter());
            dic.Add(typeof(System.Int32), new PrimitiveConverter());
            dic.Add(typeof(System.Int64), new PrimitiveConverter());
            dic.Add(typeof(System.Double), new PrimitiveConverter());
            dic.Add(typeof(System.Decimal), new PrimitiveConverter());
            dic.Add(typeof(System.Single), new PrimitiveConverter());
            dic.Add(typeof(Dictionary<string, object>), new StringObjectDictionaryConverter());
            dic.Add(typeof(Dictionary<string, EAP.Domains.DTO>), new StringDTODictionaryConverter());
        }

        private void PSerialize(object obj)
        {
            if (obj == null)
            {
                // A top-level null writes nothing, so Serialize(null) returns an empty string
                // rather than null.
                return;
            }
            Type type = obj.GetType();
            IConverter converter = null;

            //优先判断是否为基本数据类型
            if (dic.TryGetValue(type, out converter))
            {
                sb.Append(converter.Serialize(obj));
                return;
            }

            //是否为数组类型
            if (obj is System.Collections.IList)
            {
                sb.Append(new ListConverter().Serialize(obj));
                return;
            }
            // Anything not matched above is written as a JSON object of its properties.
            this.CustomSerialize(obj);
        }

        /// <summary>
        /// 返回序列化生成的Json字符串
        /// </summary>
        /// <returns>包含Json字符串的string变量</returns>
        public override string ToString()
        {
            return sb.ToString();
        }

        //遍历非列表对象和普通值类型非DTO对象
        private string CustomSerialize(object obj)
        {
            // Only a nested DBNull can reach here, because the entry method already returned on
            // null. DBNull is written as null.
            if (obj == null || obj == DBNull.Value)
            {
                sb.Append("null");
                return "null";
            }
            // Only public instance properties without index parameters are read, so indexers are
            // skipped.
            Type type = obj.GetType();
            sb.Append("{");
            //属性
            PropertyInfo[] piAry = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).ToArray();
            //遍历属性
            for (int i = 0, piCount = piAry.Length; i < piCount; i++)
            {
                PropertyInfo pi = piAry[i];
                // Property names are not escaped. Quotes or backslashes in them
                // yield invalid JSON.
                sb.Append("\"" + pi.Name + "\"");
                sb.Append(":");

                // A null value writes null directly. Any other value recurses into PSerialize on
                // this same buffer, so nested objects are written inline.
                object result = pi.GetValue(obj, null);
                if (result == null)
                {
                    sb.Append("null");
                }
                else
                {
                    PSerialize(result);
                }
                // The comma goes only between properties. For example, with three properties,
                // commas follow indices 0 and 1.
                if (i != piCount - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append("}");

            // Returns the whole buffer so far. PSerialize ignores this value, and the output is
            // read through ToString.
            return sb.ToString();
        }
    }

    internal class StringConverter : IConverter
    {
        public string Serialize(object obj)
        {
            // Values are escaped and wrapped in quotes.
            if (!(obj is System.String))
            {
                return "null";
            }
            // JavaScriptStringEncode escapes quotes, backslashes and control characters. For
            // example, the text a"b is written as "a\"b".
            return "\"" + System.Web.HttpUtility.JavaScriptStringEncode(obj.ToString()) + "\"";
        }
    }

    internal class PrimitiveConverter : IConverter
    {

        public string Serialize(object obj)
        {
            if (obj is System.Boolean)
            {
                // Writes the lowercase literals JSON requires, because bool.ToString gives True or
                // False.
                return ((bool)obj) == false ? "false" : "true";
            }
            else if (obj is System.Int32 || obj is System.Int64 || obj is System.Double || obj is System.Decimal || obj is System.Single)
            {
                // Numbers are written with their default ToString text and no quotes.
                return obj.ToString();
            }
            return "null";
        }

    }

    internal class DateTimeConverter : IConverter
    {
        public string Serialize(object obj)
        {
            if (!(obj is DateTime))
            {
                return "null";
            }
            // The date text is quoted because JSON has no date type. Its format is whatever
            // TPDateTime.ToString produces.
            return "\"" + TPDateTime.ToString((DateTime)obj) + "\"";
        }
    }
    /// <summary>
    /// 处理值为objcet类型的字典
    /// </summary>
    internal class StringObjectDictionaryConverter : IConverter
    {
        public string Serialize(object obj)
        {
            Dictionary<string, object> dic = obj as Dictionary<string, object>;
            if (dic == null)
            {
                // Any object that is not exactly this dictionary type gets NotSupportedException.
                throw new NotSupportedException();
            }
            else if (dic.Count == 0)
            {
                // An empty dictionary returns {} early, because the trailing-comma removal below
                // assumes at least one entry was written.
                return "{}";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (KeyValuePair<string, object> pair in dic)
            {
                // Keys are quoted as they stand, without escaping.
                sb.Append("\"" + pair.Key + "\":");
                // A null value is written as null.
                sb.Append(pair.Value == null ? "null" : JsonHelper.Serialize(pair.Value));
                sb.Append(",");
            }

            // Drops the comma after the last entry. For example, {"a":1,"b":2, becomes
            // {"a":1,"b":2 before the closing brace.
            sb.Remove(sb.Length - 1, 1);
            sb.Append("}");
            return sb.ToString();
        }
    }
    /// <summary>
    ///     特别处理oltable 的ucodes列,当oltable json化时 调用此处理逻辑,
    /// </summary>
    internal class StringDTODictionaryConverter : IConverter
    {
        /// <summary>
        /// Same layout as StringObjectDictionaryConverter, with each DTO value serialized through
        /// JsonHelper.Serialize.
        /// </summary>
        public string Serialize(object obj)
        {
            Dictionary<string, EAP.Domains.DTO> dic = obj as Dictionary<string, EAP.Domains.DTO>;
            if (dic == null)
            {
                throw new NotSupportedException();
            }
            else if (dic.Count == 0)
            {
                return "{}";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (KeyValuePair<string, EAP.Domains.DTO> pair in dic)
            {
                sb.Append("\"" + pair.Key + "\":");
                sb.Append(JsonHelper.Serialize(pair.Value)); 
                sb.Append(",");
            }

            sb.Remove(sb.Length-1, 1);
            sb.Append("}");
            return sb.ToString();
        }
    }

    internal class ListConverter : IConverter
    {
        public string Serialize(object obj)
        {
            if (!(obj is System.Collections.IList))
            {
                return "null";
            }

            System.Collections.IList list = obj as System.Collections.IList;
            StringBuilder sb = new StringBuilder();
            sb.Append("[");

            foreach (object result in list)
            {
                sb.Append(JsonHelper.Serialize(result));
                sb.Append(",");
            }

            // The trailing comma is stripped only when items were written, so an empty list gives
            // [].
            if (list.Count != 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            sb.Append("]");
            return sb.ToString();
        }
    }
}
