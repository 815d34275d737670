namespace Ufida.T.EAP.DataStruct
{
    /// <summary>日期区间类型：-1 为自定义区间</summary>
    public enum DateType { None = -1, Today, ThisWeek, ThisMonth, ThisQuarter, ThisYear, Yestoday, LastWeek, LastMonth, LastQuarter, LastYear, RealMonth, SplitYear }
}
