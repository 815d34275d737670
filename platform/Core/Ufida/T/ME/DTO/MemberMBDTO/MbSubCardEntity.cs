/*
 * A call result: a success flag, an untyped Data payload, and ErrorMsg text for the failure case.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO.MemberMBDTO
{
    [Serializable]
    public class MbSubCardEntity : Ufida.T.EAP.Domains.DTO
    {
        public bool IsSucceed { get; set; }
        public object Data { get; set; }
        public string ErrorMsg { get; set; }
    }
}
