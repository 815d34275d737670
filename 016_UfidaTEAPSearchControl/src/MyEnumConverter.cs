/*
 * Makes the AjaxPro serializer handle the two listed query enum types by writing each value as the
 * JSON string produced by its ToString, which is the member name, rather than as a number.
 */
using AjaxPro;
using System;
using System.Text;

namespace Ufida.T.EAP.SearchControl
{
    public class MyEnumConverter : EnumConverter
    {
        /// <summary>
        /// Only values of these two enum types are sent through this converter.
        /// </summary>
        private static Type[] _SerializableTypes = new Type[]
		{
			typeof(Ufida.T.EAP.QueryExt.DTO.GroupedFieldType),
			typeof(Ufida.T.EAP.QueryExt.DTO.DateFieldGroupStyle)
		};
        public override Type[] SerializableTypes
        {
            get
            {
                return MyEnumConverter._SerializableTypes;
            }
        }

        public override void Serialize(object o, StringBuilder sb)
        {
            AjaxPro.JavaScriptSerializer.Serialize(o.ToString(), sb);
        }
    }
}
