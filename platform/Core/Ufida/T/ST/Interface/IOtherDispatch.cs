/*
 * Extends IReceiveAndDispatch with three DTO operations: one returns a generated DTO and two
 * return nothing.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ST.Interface
{
    public interface IOtherDispatch : IReceiveAndDispatch
    {
        Ufida.T.EAP.Domains.DTO AutoGenDispatch(Ufida.T.EAP.Domains.DTO dto);
        void Create(Ufida.T.EAP.Domains.DTO dto);
        void AutoSaveDraft(Ufida.T.EAP.Domains.DTO dto);
    }
}
