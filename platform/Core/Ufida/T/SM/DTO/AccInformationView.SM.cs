// Stand-in (037): the members of AccInformationView that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Dynamic;
using System;

namespace Ufida.T.SM.DTO
{
    public partial class AccInformationView
    {
        public string ParentName { get; set; }
        public string Caption { get; set; }
        public string Default { get; set; }
        public int ShowIndex { get; set; }
        public string ClassName { get; set; }
        public string Component { get; set; }
        public string Description { get; set; }
        public string JsExpressionName { get; set; }
        public int OptionType { get; set; }
    }
}
