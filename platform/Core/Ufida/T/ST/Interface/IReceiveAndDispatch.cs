/*
 * Contract of two void operations on one platform DTO: extended update validation and automatic
 * deletion.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ST.Interface
{
    public interface IReceiveAndDispatch
    {
        void ExtendValidateUpdate(Ufida.T.EAP.Domains.DTO dto);
        void AutoDelete(Ufida.T.EAP.Domains.DTO dto);
    }
}
