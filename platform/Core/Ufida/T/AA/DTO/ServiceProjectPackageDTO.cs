/*
 * Service project package DTO with no Table attribute; its only own member is the IsLimit flag.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ServiceProjectPackageDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsLimit { get; set; }
    }
}
