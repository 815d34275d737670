/*
 * Declares an empty serializable DTO that adds no members to its base.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ST.DTO
{
    [Serializable]
    public class RDRecordDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
