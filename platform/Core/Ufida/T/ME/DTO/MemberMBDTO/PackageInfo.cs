/*
 * One package within ProjectStorageUseData. It has the package name and code, a PackageIsLimit
 * flag, and its ProjectInfo entries, whose list starts null.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO.MemberMBDTO
{
    [Serializable]
    public class PackageInfo : Ufida.T.EAP.Domains.DTO
    {
        public bool PackageIsLimit { get; set; }
        public List<ProjectInfo> ProjectInfo { get; set; }
        public string PackageName { get; set; }
        public string PackageCode { get; set; }
    }
}
