/*
 * Describes a date-entry validation over one worksheet column, kept in the inherited validation
 * fields and addressed as an R1C1 range from StartRowNumber to EndRowNumber. Callers either give
 * date bounds, which become whole day serial numbers, use fixed serial bounds, or load every
 * setting from an XML node through the inherited Initialization.
 */
using System;
using System.Xml;

namespace Ufida.T.EAP.Excel
{
    public class DateValidation:XmlValidation
    {
        /// <summary>
        /// 指定列号
        /// </summary>
        public int ColumnNumber;
        /// <summary>
        /// 开始行
        /// </summary>
        public int StartRowNumber=2;
        /// <summary>
        /// 结束行
        /// </summary>
        public int EndRowNumber=65536;
        /// <summary>
        /// 指定录入框中的日期型数据范围
        /// </summary>
        /// <param name="columnNumber">指定列号</param>
        /// <param name="minValue">指定范围的最小值</param>
        /// <param name="maxValue">指定范围的最大值</param>
        public DateValidation(int columnNumber, DateTime minValue, DateTime maxValue)
        {
            ColumnNumber = columnNumber;
            // ToOADate gives a day count with the time of day as a fraction, and Convert.ToInt32
            // rounds it to the nearest whole day, an exact half going to the even number, so a
            // bound with a time after noon moves to the next day.
            MinValue = Convert.ToInt32(minValue.ToOADate());
            MaxValue = Convert.ToInt32(maxValue.ToOADate());
            Type = ValidationType.Whole;
            InputMessage = "请录入日期类型 XXXX-XX-XX";
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            // Field initializers run before this body, so the defaults apply: column 3 gives
            // "R2C3:R65536C3".
            this.Range = "R" + this.StartRowNumber + "C" + ColumnNumber + ":R" + this.EndRowNumber + "C" + ColumnNumber;
        }
        /// <summary>
        /// 指定录入框中的日期型转话数据
        /// </summary>
        /// <param name="columnNumber">指定列号</param>
        public DateValidation(int columnNumber)
        {
            ColumnNumber = columnNumber;
            MinValue = 1;//1900-01-01
            MaxValue = 402133;
            Type = ValidationType.Date;
            InputMessage = "录入数值型 XXXX-XX-XX";
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            this.Range = "R" + this.StartRowNumber + "C" + ColumnNumber + ":R" + this.EndRowNumber + "C" + ColumnNumber;
        }
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                string[] ranges = range.Split(':');
                // Input without exactly one colon leaves every field unchanged, and the column
                // comes from the first part only.
                if (ranges.Length == 2)
                {
                    Location loaction = GetLocation(ranges[0]);
                    StartRowNumber = loaction.Row;
                    ColumnNumber = loaction.Column;
                    loaction = GetLocation(ranges[1]);
                    EndRowNumber = loaction.Row;
                }
            }
        }
        /// <summary>
        /// 根据XmlNode加载验证框的属性
        /// </summary>
        /// <param name="validationNode"></param>
        public DateValidation(System.Xml.XmlNode validationNode)
        {
            Initialization(validationNode);
        }
    }
}
