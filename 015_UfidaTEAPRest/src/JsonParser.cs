/*
 * Turns a JSON string into a dynamic object whose values are read with member syntax. Dynamic
 * registers DynamicJsonConverter for type object, so dictionaries JavaScriptSerializer builds for
 * JSON objects are wrapped in DynamicJsonObject. That wrapper looks members up by key on each
 * access and wraps nested objects and arrays the same way. Converting back to JSON is not
 * supported.
 */
using System.Web.Script.Serialization;
using System.Collections;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Ufida.T.EAP.Rest
{
    public class JsonParser
    {
        public static dynamic Dynamic(string json)
        {
            var serializer = new JavaScriptSerializer();
            serializer.RegisterConverters(new[] { new DynamicJsonConverter() });
            dynamic obj = serializer.Deserialize(json, typeof(object));
            return obj;
        }

        public class DynamicJsonConverter : JavaScriptConverter
        {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                if (dictionary == null)
                    throw new ArgumentNullException("dictionary");

                // Only requests for plain object are wrapped; any other target type yields null.
                if (type == typeof(object))
                {
                    return new DynamicJsonObject(dictionary);
                }

                return null;
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override IEnumerable<Type> SupportedTypes
            {
                get
                {
                    return new ReadOnlyCollection<Type>(new List<Type>(new[] { typeof(object) }));
                }
            }


        }

        private class DynamicJsonObject : System.Dynamic.DynamicObject
        {
            private IDictionary<string, object> Dictionary { get; set; }

            public DynamicJsonObject(IDictionary<string, object> dictionary)
            {
                this.Dictionary = dictionary;
            }

            /// <summary>
            /// A missing key sets result to null and still returns true, so reading an absent
            /// property gives null instead of a runtime binder error. Values are wrapped again on
            /// every read, not once at construction.
            /// </summary>
            public override bool TryGetMember(System.Dynamic.GetMemberBinder binder, out object result)
            {
                if (!this.Dictionary.ContainsKey(binder.Name))
                {
                    result = null;
                    return true;
                }

                result = this.Dictionary[binder.Name];
                
                // An array is treated as a list of objects only when it is non-empty and its first
                // element is a dictionary. For example, [{"a":1}] becomes List<DynamicJsonObject>,
                // while [] or [1,2] become List<object>.
                if (result is IDictionary<string, object>)
                {
                    result = new DynamicJsonObject(result as IDictionary<string, object>);
                }
                else if (result is ArrayList && (result as ArrayList).Count > 0 && (result as ArrayList)[0] is IDictionary<string, object>)
                {
                    result = new List<DynamicJsonObject>((result as ArrayList).ToArray().Select(x => new DynamicJsonObject(x as IDictionary<string, object>)));
                }
                else if (result is ArrayList)
                {
                    result = new List<object>((result as ArrayList).ToArray());
                }

                // The key is known to exist here, so this returns true.
                return this.Dictionary.ContainsKey(binder.Name);
            }

        }
    }
}
