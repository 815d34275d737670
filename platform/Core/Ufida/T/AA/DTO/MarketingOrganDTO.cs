/*
 * Maps a marketing organ of AA_MarketingOrgan with its parent. IsHeaderQuaters is nullable, so an
 * unset value stays distinct from false.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_MarketingOrgan")]
    public class MarketingOrganDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public MarketingOrganDTO Parent { get; set; }
        public bool? IsHeaderQuaters { get; set; }
    }
}
