using System;
using System.Collections.Generic;

namespace Ufida.T.ME.Interface
{
    public interface IMemberStorage
    {
        void CreateMemberStorage(Ufida.T.ME.DTO.MemberStorageDTO dto, Dictionary<string, object> param);
    }
}
