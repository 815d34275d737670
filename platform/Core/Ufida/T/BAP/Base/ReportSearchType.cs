namespace Ufida.T.BAP.Base
{
    /// <summary>How a report query came: an ordinary search of the data (Db, the default, as the print centre asks),
    /// directly or drilled down from another report, or from another report's column.</summary>
    public enum ReportSearchType
    {
        Db, Direct, DrillDown, Associate, fromreport, withcolumnlink, ASSOCIATE_DETAIL, ASSOCIATE_DETAIL_WITH_BLANK,
        ReportSearchType_Detail, ReportSearchType_Associate_Forward, ReportSearchType_Associate_Backward, Associated, AssociatedCol
    }
}
