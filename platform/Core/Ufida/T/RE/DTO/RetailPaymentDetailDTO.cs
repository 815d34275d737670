/*
 * Declares a serializable DTO that adds no members to the base DTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.DTO
{
    [Serializable]
    public class RetailPaymentDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
