using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchStyle
    {
        Simple, Advanced
    }
}
