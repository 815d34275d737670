using System;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 目录列名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ColumnSetAttribute : Attribute
    {
        /// <summary>
        /// Holds the name passed to the constructor; it has no setter, so the value is fixed once
        /// the attribute is applied.
        /// </summary>
        private string columnSetName;

        /// <summary>
        /// 目录列名
        /// </summary>
        public string ColumnSetName
        {
            get { return this.columnSetName; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="columnSetName"></param>
        public ColumnSetAttribute(string columnSetName)
        {
            this.columnSetName = columnSetName;
        }
    }

    /// <summary>
    /// DTO类名
    /// </summary>
    public class DTONameAttribute : Attribute
    {
        /// <summary>
        /// DTONameAttribute has no AttributeUsage, so it takes the defaults: any target, not
        /// repeatable, inherited by subclasses.
        /// </summary>
        private string dtoName;

        /// <summary>
        /// DTO类型名
        /// </summary>
        public string DTOName
        {
            get { return dtoName; }
        }

        /// <summary>
        /// class
        /// </summary>
        /// <param name="dtoName">DTO类型名</param>
        public DTONameAttribute(string dtoName)
        {
            this.dtoName = dtoName;
        }
    }
}
