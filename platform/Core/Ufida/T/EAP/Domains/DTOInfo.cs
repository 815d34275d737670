using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    public enum FieldType { String, Int, Decimal, DateTime, Boolean, Enum, Reference, MultiLanguage, DTO, DTOArray }

    /// <summary>A DTO's description: its name, title, table, code and name fields and properties.</summary>
    [Serializable]
    public class DTOInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string TableName { get; set; }
        public string CodeField { get; set; }
        public string NameField { get; set; }
        public List<DTOPropertyInfo> Properties { get; set; } = new List<DTOPropertyInfo>();

        /// <summary>The same properties.</summary>
        public List<DTOPropertyInfo> propertyList { get { return Properties; } }
    }

    [Serializable]
    public class DTOPropertyInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public FieldType Type { get; set; }
    }

    /// <summary>How deep a DTO is loaded (OqlCommand.StandardLevel).</summary>
    public static class LoadDTOStandardLevel
    {
        public const int FULL = 2;
    }
}
