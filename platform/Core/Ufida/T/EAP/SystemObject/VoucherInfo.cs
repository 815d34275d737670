/*
 * Serializable shapes for a voucher's metadata: the voucher with its header controls and its body
 * tables, and each table with its columns. VoucherService fills them from the database. These
 * TableInfo and TableColumnInfo are separate types from the grid classes of the same names in the
 * TongGrid namespace.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

// Voucher and DTO metadata (the platform's metadata store is not in the repo): the members 022 reads.
namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class VoucherInfo : Ufida.T.EAP.Domains.DTO
    {
        public string DtoName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Both lists start empty, not null, so readers can loop over a new VoucherInfo without a
        /// null check.
        /// </summary>
        public List<LabelControlInfo> LabelControls { get; set; } = new List<LabelControlInfo>();
        public List<TableInfo> Tables { get; set; } = new List<TableInfo>();

        /// <summary>
        /// Returns the first control whose Name equals name exactly, case-sensitive, or null when
        /// none matches.
        /// </summary>
        public LabelControlInfo FindLabelControl(string name) { return LabelControls.Find(c => c.Name == name); }
    }

    [Serializable]
    public class LabelControlInfo : Ufida.T.EAP.Domains.DTO
    {
        public string DefaultValue { get; set; }
        public string EnumName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string RefDTOName { get; set; }
        public string Title { get; set; }
    }

    [Serializable]
    public class TableInfo
    {
        public string DtoName { get; set; }
        public string Name { get; set; }
        public string ParentFieldName { get; set; }
        public List<TableColumnInfo> Columns { get; set; } = new List<TableColumnInfo>();
    }

    [Serializable]
    public class TableColumnInfo
    {
        public string DefaultValue { get; set; }
        public string EnumName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string Name { get; set; }
        public string RefDtoName { get; set; }
        public string Title { get; set; }
    }
}
