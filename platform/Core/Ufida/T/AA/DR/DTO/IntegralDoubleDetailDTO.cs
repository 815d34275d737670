/*
 * Maps a line of AA_DR_MemberType_IntegralDouble: a multiplier with an optional StartTime and
 * EndTime. MemberTypeDTO lists these lines, and IntegralDoubleDTO derives from this class.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable, Table("AA_DR_MemberType_IntegralDouble")]
    public class IntegralDoubleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal IntegralMulti { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? StartTime { get; set; }
    }
}
