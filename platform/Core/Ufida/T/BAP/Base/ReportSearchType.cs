namespace Ufida.T.BAP.Base
{
    /// <summary>How a report query came: directly, drilled down or from another report.</summary>
    public enum ReportSearchType
    {
        Direct, DrillDown, Associate, fromreport, withcolumnlink, ASSOCIATE_DETAIL, ASSOCIATE_DETAIL_WITH_BLANK,
        ReportSearchType_Detail, ReportSearchType_Associate_Forward, ReportSearchType_Associate_Backward, Associated, AssociatedCol
    }
}
