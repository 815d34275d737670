using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    public enum DataRangeEnum
    {
        可用, 不可用, 全部
    }
}
