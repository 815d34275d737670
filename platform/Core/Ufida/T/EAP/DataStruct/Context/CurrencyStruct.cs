// Stand-in (037): platform types of Ufida.T.EAP.DataStruct.Context that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DataStruct.Context
{
    public class CurrencyStruct
    {
        public dynamic Code { get; set; }
        public dynamic Name { get; set; }
        public dynamic currencySign { get; set; }
    }

    public interface IMessageAssociateInfo
    {
        Ufida.T.EAP.Data.UFTable FindTable(string whereOql);
        Ufida.T.EAP.Data.UFTable FindTable(string selectedFields, string whereOql);
    }

    public class ProductBuildInfo : PatchBuildInfo
    {
        public VersionTypeEnum VersionType { get; set; }
        public dynamic ProductFlag { get; set; }
        public dynamic SpecialEdition { get; set; }
    }
}
