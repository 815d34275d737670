using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    public enum FieldType { String, Int, Decimal, DateTime, Boolean, Enum, DTO, DTOArray }

    /// <summary>A DTO's description: its name, table and properties.</summary>
    [Serializable]
    public class DTOInfo
    {
        public string Name { get; set; }
        public string TableName { get; set; }
        public IList<DTOPropertyInfo> Properties { get; set; } = new List<DTOPropertyInfo>();
    }

    [Serializable]
    public class DTOPropertyInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public FieldType Type { get; set; }
    }

    /// <summary>How deep a DTO is loaded (OqlCommand.StandardLevel).</summary>
    public static class LoadDTOStandardLevel
    {
        public const int FULL = 2;
    }
}
