using System;

namespace Ufida.T.EAP.Privilege
{
    /// <summary>The user, by the name some callers give it (the same as Privilege.DTO.UserDTO).</summary>
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Privilege.DTO.UserDTO
    {
    }
}
