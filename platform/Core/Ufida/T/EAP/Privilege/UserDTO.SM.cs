// Stand-in (037): the members of UserDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    public partial class UserDTO
    {
        public dynamic IsWeb { get; set; }
        public dynamic Idgroup { get; set; }
        public dynamic IsStoped { get; set; }
        public dynamic IsSystem { get; set; }
        public dynamic ActorType { get; set; }
        public dynamic IsMobile { get; set; }
        public dynamic GroupDTO { get; set; }
    }
}
