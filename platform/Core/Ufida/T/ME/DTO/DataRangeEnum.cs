/*
 * Declares a three-way data range filter whose members take the values 0, 1 and 2 in declaration
 * order.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    public enum DataRangeEnum
    {
        可用, 不可用, 全部
    }
}
