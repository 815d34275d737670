namespace Ufida.T.BAP.BusinessApplication.Util.SelectFields
{
    /// <summary>The field list read for a reference ("MemberDefault" ...): the referenced DTO is read whole here, so the list is "*".</summary>
    public class SelectFieldFactory
    {
        public static SelectFieldFactory GetInstance(string key) { return new SelectFieldFactory(); }

        public string GetSelectField() { return "*"; }

        public string GetSelectField(string dtoName) { return "*"; }

        public string GetSelectField(string voucherName, string detailsName) { return "*"; }

        public string GetSelectFieldEx(string dtoName, string propertyName) { return "*"; }
    }
}
