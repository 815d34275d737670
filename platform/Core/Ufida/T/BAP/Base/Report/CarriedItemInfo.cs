namespace Ufida.T.BAP.Base.Report
{
    /// <summary>A search condition carried into a report's header: its column and the value shown.</summary>
    public class CarriedItemInfo
    {
        public string ColumnName { get; set; }
        public string ShowedValue { get; set; }
    }
}
