// Stand-in for AjaxPro: JSON writing and reading, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace AjaxPro
{
    public class JavaScriptSerializer
    {
        internal static List<EnumConverter> Converters = new List<EnumConverter>();

        /// <summary>
        /// This stub writes a DateTime with Newtonsoft's defaults, as an ISO 8601 string, unlike
        /// AjaxPro, whose own serializer writes it as a JavaScript new Date(Date.UTC(...))
        /// expression.
        /// </summary>
        public static string Serialize(object o)
        {
            return JsonConvert.SerializeObject(o, new ConverterAdapter());
        }

        public static void Serialize(object o, StringBuilder sb)
        {
            sb.Append(Serialize(o));
        }

        // 把登记的 AjaxPro 转换器交给 Newtonsoft 使用
        class ConverterAdapter : JsonConverter
        {
            EnumConverter find(Type t) { return Converters.FirstOrDefault(c => c.SerializableTypes.Contains(t)); }

            public override bool CanConvert(Type t) { return find(t) != null; }

            public override bool CanRead { get { return false; } }

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer) { throw new NotSupportedException(); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                StringBuilder sb = new StringBuilder();
                find(value.GetType()).Serialize(value, sb);
                writer.WriteRawValue(sb.ToString());
            }
        }
    }

    public class JavaScriptDeserializer
    {
        public static T DeserializeFromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object DeserializeFromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }

    public class JavaScriptUtil
    {
        public static string QuoteString(string s)
        {
            return JsonConvert.ToString(s);
        }
    }

    public class EnumConverter
    {
        public virtual Type[] SerializableTypes { get { return new Type[0]; } }

        public virtual void Serialize(object o, StringBuilder sb)
        {
            sb.Append(Convert.ToInt64(o));
        }
    }

    public interface IJavaScriptObject
    {
        string Value { get; }
    }

    public class JavaScriptArray : ArrayList
    {
    }

    public class JavaScriptObject : Dictionary<string, IJavaScriptObject>
    {
    }
}
