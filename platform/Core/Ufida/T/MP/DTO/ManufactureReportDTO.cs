/*
 * Empty serializable header and detail DTOs that add no members to the base DTO.
 */
using System;

namespace Ufida.T.MP.DTO
{
    /// <summary>生产加工报告单（计件工资批量生成的来源）。</summary>
    [Serializable] public class ManufactureReportDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class ManufactureReportDetailDTO : Ufida.T.EAP.Domains.DTO { }
}
