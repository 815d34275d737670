/*
 * Serializable data holders describing a table by name and a list of columns. Each column has a
 * name, type, length, unique and not-null flags and a default value; ToString shows the column's
 * name and type.
 */
using System;
using System.Collections.Generic;

namespace  Ufida.T.Tool.SM.DBConfig
{
    [Serializable]
    public class TableInfo
    {
        public string TableName;
        

        public IList<TableColumnInfo> Columns;
    }

    [Serializable]
    public class TableColumnInfo
    {
        public string Name;
        public string Type;
        public int Length;
        public bool Uniquely;
        public bool NotNull;
        public string DefaultValue;

        public override string ToString()
        {
            return "字段名称:" + Name + "  类型:" + Type;
        }
    }
}
