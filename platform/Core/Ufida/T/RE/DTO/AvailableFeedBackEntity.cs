/*
 * Carries one flag, IsEnough, which INewRetailBaseInfo's quantity check returns.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.RE.DTO
{
    public class AvailableFeedBackEntity
    {
        public bool IsEnough { get; set; }
    }
}
