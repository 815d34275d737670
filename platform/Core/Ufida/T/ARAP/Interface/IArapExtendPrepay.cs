/*
 * Declares Save and Delete that take any DTO by its base type.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ARAP.Interface
{
    public interface IArapExtendPrepay
    {
        void Save(Ufida.T.EAP.Domains.DTO dto);
        void Delete(Ufida.T.EAP.Domains.DTO dto);
    }
}
