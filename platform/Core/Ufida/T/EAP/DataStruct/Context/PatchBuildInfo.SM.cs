// Stand-in (037): the members of PatchBuildInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    public partial class PatchBuildInfo
    {
        public dynamic VersionType { get; set; }
        public dynamic ProductFlag { get; set; }
        public dynamic SpecialEdition { get; set; }
        public dynamic ProductBuildVersion { get; set; }
    }
}
