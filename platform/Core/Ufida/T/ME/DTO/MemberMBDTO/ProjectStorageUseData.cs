/*
 * Groups a member id, store id and POS code with a list of PackageInfo entries, each of which
 * holds its own ProjectInfo lines.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO.MemberMBDTO
{
    [Serializable]
    public class ProjectStorageUseData : Ufida.T.EAP.Domains.DTO
    {
        public object IdMember { get; set; }
        public List<PackageInfo> PackageInfo { get; set; }
        public object IdStore { get; set; }
        public string PosCode { get; set; }
    }
}
