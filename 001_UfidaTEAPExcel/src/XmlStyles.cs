/*
 * Keeps a collection of XmlStyle objects and makes decimal number-format styles on demand.
 * Add(int) returns the ID of an existing style with a matching ID, or else adds a new style.
 */
using System;
using System.Collections;

namespace Ufida.T.EAP.Excel
{
	public class XmlStyles : CollectionBase
	{
		public XmlStyles(){}

		public String Add(int precision)
		{
			// For example, precision 2 gives "Decimal2", so repeat calls reuse that style and add
			// no duplicate.
			string id ="Decimal" + precision;
			foreach(XmlStyle style in this.List)
			{
                if( style.ID == id)
                    return id;
			}

			string numberFormat = this.GetNumberFormat(precision);
			XmlStyle xmlStyle = new XmlStyle(id);
            xmlStyle.NumberFormat = numberFormat + "_ ";
            
			this.List.Add(xmlStyle);

			return id;
		}

        private string GetNumberFormat(int precision)
        {
            // A negative precision keeps "0." as it is, and 3 gives "0.000".
            string numberFormat = "0.";
            if (precision == 0)
                numberFormat = "0";
            else if (precision > 0)
            {
                for (int i = 0; i < precision; i++)
                {
                    numberFormat += "0";
                }
            }

            return numberFormat;
        }

		public void Add(XmlStyle style)
		{
			this.List.Add(style);
		}
	}
}
