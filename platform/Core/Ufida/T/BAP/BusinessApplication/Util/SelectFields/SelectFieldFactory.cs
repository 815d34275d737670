namespace Ufida.T.BAP.BusinessApplication.Util.SelectFields
{
    /// <summary>The field list read for a reference ("MemberDefault" ...): the referenced DTO is read whole here, so the list is "*".</summary>
    public class SelectFieldFactory
    {
        public static SelectFieldFactory GetInstance(string key) { return new SelectFieldFactory(); }

        public string GetSelectField() { return "*"; }
    }
}
