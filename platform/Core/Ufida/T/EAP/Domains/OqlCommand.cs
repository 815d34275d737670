using System;

namespace Ufida.T.EAP.Domains
{
    /// <summary>
    /// A query over a DTO: the select and where OQL name columns by property paths from the DTO
    /// ("PrintDirDTO.Name", "[Inventory].Unit.Code"; an order by may follow the where text). The
    /// persister puts the SQL it made of them in the Parsed* properties.
    /// </summary>
    [Serializable]
    public class OqlCommand
    {
        public OqlCommand()
        {
            StandardLevel = 1;
            IncludeDetail = true;
            WithDetailData = true;
            NeedParseSelectOql = true;
            NeedParseWhereOql = true;
        }

        /// <summary>checkExist: a new DTO whose ID is stored already is saved as a change.</summary>
        public OqlCommand(bool checkExist) : this()
        {
            CheckExist = checkExist;
        }

        public OqlCommand(string selectOql, string whereOql) : this()
        {
            SelectOql = selectOql;
            WhereOql = whereOql;
        }

        public OqlCommand(string selectOql, string whereOql, bool includeAssociation, bool needParseWhereOql) : this(selectOql, whereOql)
        {
            IncludeAssociation = includeAssociation;
            NeedParseWhereOql = needParseWhereOql;
        }

        public string SelectOql { get; set; }

        public string WhereOql { get; set; }

        /// <summary>The selected paths when SelectOql is empty: "ID,Code,MemberType.{ID,Name}".</summary>
        public string OPathStr { get; set; }

        /// <summary>How deep the DTOs found bring their details and references.</summary>
        public int StandardLevel { get; set; }

        public bool IncludeAssociation { get; set; }

        public bool IncludeDetail { get; set; }

        public bool WithDetailData { get; set; }

        public bool Distinct { get; set; }

        public bool CheckExist { get; set; }

        public bool NeedParseSelectOql { get; set; }

        public bool NeedParseWhereOql { get; set; }

        public string ParsedSelectSql { get; set; }

        public string ParsedFromSql { get; set; }

        public string ParsedWhereSql { get; set; }
    }
}
