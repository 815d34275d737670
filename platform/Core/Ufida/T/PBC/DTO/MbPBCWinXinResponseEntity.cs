/*
 * Shapes a mobile piece-wage query reply as nested lists. The response carries a success flag, an
 * Error and one PBCEntity, whose Detail list holds one row per day. Each day row holds its total
 * items plus PBCDetail groups. Every leaf PBCItem is a name and a string value, with ValueType
 * telling whether that string holds text or a number.
 */
using System.Collections.Generic;

namespace Ufida.T.PBC.DTO
{
    /// <summary>移动端计件工资查询答复</summary>
    public class MbPBCWinXinResponseEntity
    {
        public bool IsSucceed { get; set; }
        public Error ErrorMsg { get; set; }
        public PBCEntity Data { get; set; }
    }

    /// <summary>可查询年份、用户名与按日明细</summary>
    public class PBCEntity
    {
        public string CanStartYaer { get; set; }
        public string CanEndYaer { get; set; }
        public string UserName { get; set; }
        public List<PBCDetailEntity> Detail { get; set; }
    }

    /// <summary>一日的明细（IsTotal：合计行）</summary>
    public class PBCDetailEntity
    {
        public bool? IsTotal { get; set; }
        public List<PBCItem> TotalItem { get; set; }
        public string SalaryDate { get; set; }
        public List<PBCDetail> Details { get; set; }
    }

    public class PBCDetail
    {
        public List<PBCItem> Items { get; set; }
    }

    public enum ValueTypeEnum
    {
        string_1,
        numeric
    }

    public class PBCItem
    {
        public string ItemName { get; set; }
        public string ItemValue { get; set; }
        public ValueTypeEnum ValueType { get; set; }
    }
}
