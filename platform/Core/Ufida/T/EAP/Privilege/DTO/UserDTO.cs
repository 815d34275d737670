using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public string PersonName { get; set; }
    }
}
