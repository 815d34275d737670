using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Util
{
    /// <summary>One batch of a reference sync: the DTOs, their id fields and the properties to fill (comma lists, same order).</summary>
    public class SyncDataStruct
    {
        public IList<DTO> dtoList;
        public string idFieldNameString;
        public string propertyNameString;

        public SyncDataStruct(IList<DTO> dtoList, string idFieldNameString, string propertyNameString)
        {
            this.dtoList = dtoList;
            this.idFieldNameString = idFieldNameString;
            this.propertyNameString = propertyNameString;
        }
    }
}
