/*
 * Maps a tax filing template onto report cells. A head row in tufo_taxTemplateMap holds the
 * template's name, period type and a set of attribute and field names. Child rows in
 * tufo_taxTemplateCellMap give the row and column positions of each item and amount.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.DTO.QuickTax
{
    /// <summary>报税模板与报表单元的映射。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("tufo_taxTemplateMap")]
    public class TaxTemplateMapDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Typed object, so it holds whatever key type the table supplies.
        /// </summary>
        public object TemplateId { get; set; }
        public string Name { get; set; }
        public string PeriodType { get; set; }
        public string YbqyzcfzbVO { get; set; }
        public string NsrxxForm { get; set; }
        public string GridAttr { get; set; }
        public string RowAttr { get; set; }
        public string RowIndexAttr { get; set; }
        public string Nsrsbh { get; set; }
        public string Nsrmc { get; set; }
        public string Skssqq { get; set; }
        public string Skssqz { get; set; }
        public string Zcfzbr { get; set; }
        public string Xmmc1Attr { get; set; }
        public string Xmmc2Attr { get; set; }
        public string Je1Attr { get; set; }
        public string Je2Attr { get; set; }
        public string Je3Attr { get; set; }
        public string Je4Attr { get; set; }
        /// <summary>
        /// Not created here, so it starts null until the cell rows are loaded or assigned.
        /// </summary>
        public IList<TaxTemplateCellMapDTO> CellMaps { get; set; }
    }

    /// <summary>一个报表单元到报税项的映射（明细：列 idTaxTemplateMapDTO）。</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("tufo_taxTemplateCellMap")]
    public class TaxTemplateCellMapDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Positions are plain ints that default to 0, and no range is checked here.
        /// </summary>
        public int Rownum { get; set; }
        public int Hxmxh { get; set; }
        public int Xmrow { get; set; }
        public int Xmcol { get; set; }
        public int Je1row { get; set; }
        public int Je1col { get; set; }
        public int Je2row { get; set; }
        public int Je2col { get; set; }
    }
}
