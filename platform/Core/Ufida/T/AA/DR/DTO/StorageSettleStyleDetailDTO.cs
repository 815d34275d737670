/*
 * A settle-style detail holding only the ids of a storage settle style and a storage bank account,
 * with no reference properties.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StorageSettleStyleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdstorageBankAccount { get; set; }
        public object IdstorageSettleStyle { get; set; }
    }
}
