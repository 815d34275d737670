// Stand-in (037): the members of UserDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    public partial class UserDTO
    {
        private bool isStoped;

        public bool IsWeb { get; set; }
        public dynamic Idgroup { get; set; }
        /// <summary>停用（eap_user.isStoped），改了才写</summary>
        public bool IsStoped { get { return isStoped; } set { ToChanged("IsStoped", isStoped, value); isStoped = value; } }
        public dynamic IsSystem { get; set; }
        public dynamic ActorType { get; set; }
        public dynamic IsMobile { get; set; }
        public dynamic GroupDTO { get; set; }
    }
}
