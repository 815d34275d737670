/*
 * Declares class-level attributes that attach a non-empty table name to a sync class, plus the
 * abstract base that table query processors derive from. QueryAttributeAttribute and
 * InsertAttributeAttribute only pass their name to the inherited TableName setter, so all name
 * validation lives in NamedAttribute.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Sync.DTO;
using System.Data.SQLite;
using System.Data.Common;

namespace Ufida.T.EAP.Sync.BE
{
    #region 同步工厂支持命名调用
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class NamedAttribute : Attribute
    {
        private string _TableName;
        /// <summary>
        /// 扩展属性的名字.当前程序域中扩展属性名唯一.
        /// 执行时的类名以配置文件为准。
        /// </summary>
        public string TableName
        {
            get
            {
                return _TableName;
            }
            set
            {
                // A null or empty name throws here, so a QueryAttribute or InsertAttribute given
                // an empty string fails as soon as the attribute is instantiated.
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("属性名不能为空");
                }
                this._TableName = value;
            }
        }
        private Type _Type;
        /// <summary>
        /// 扩展属性类型
        /// </summary>
        public Type Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // Null is rejected with a FormatException, not the general Exception that
                // TableName throws.
                if (value == null)
                {
                    throw new FormatException("类型名不能为空");
                }
                _Type = value;
            }
        }
        private string _Description;
        private string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class QueryAttributeAttribute : NamedAttribute
    {
        public QueryAttributeAttribute(string name)
        {
            this.TableName = name;
        }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class InsertAttributeAttribute : NamedAttribute
    {
        public InsertAttributeAttribute(string name)
        {
            this.TableName = name;
        }
    }
    #endregion

    #region 业务同步的两个操作基类

    public abstract class TableQueryBase
    {
        /// <summary>
        /// Implementations receive the previous max timestamp, the table's configuration and the
        /// target SQLite connection; the contents of the returned list depend on the implementation
        /// and on the DataType chosen.
        /// </summary>
        public abstract List<string> Invoke(string mints, SyncTableInfo tbinfo, SQLiteConnection SQLiteCon, DataType type = DataType.SQLite);
    }
    #endregion
}
