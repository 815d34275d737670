/*
 * Defines the plain data shapes an analysis page exchanges: a request context built on
 * ActionRequestParaBase, a load reply built on ActionReturnBase that maps keys to chart Roots and
 * Sets, and a generic ApiReturn with an ErrorMessage. None of these types holds logic or
 * initializes its collections, so every list and dictionary is null on a new object until a caller
 * fills it.
 */
using System.Collections.Generic;
using Ufida.T.RCHK.DTO.RequestDto;

namespace Ufida.T.RCHK.DTO
{
    /// <summary>一张图表的数据：行、提示、附加表</summary>
    public class Root
    {
        /// <summary>
        /// Typed object, so any row shape fits, and readers must cast it to what was stored.
        /// </summary>
        public object data { get; set; }
        public Tips tips { get; set; }
        public Dictionary<string, SettingTable> extraData { get; set; }
    }

    public class Tips
    {
        public string type { get; set; }
        public string text { get; set; }
    }

    public class ActionRequestParaBase
    {
        public string action { get; set; }
        public string sessionId { get; set; }
    }

    public class ActionReturnBase
    {
        public string action { get; set; }
        public string sessionId { get; set; }
        public string reaction { get; set; }
        public string fromAction { get; set; }
    }

    /// <summary>分析页的请求</summary>
    public class YlfxRequestContext : ActionRequestParaBase
    {
        public string reportName { get; set; }
        public string fromAction { get; set; }
        public int QueryPeriodType { get; set; }
        public string range { get; set; }
        public int[] DepartmentIds { get; set; }
        public List<string> queryReportKeys { get; set; }
        public List<string> querySettingsKeys { get; set; }
        public Dictionary<string, string> DynamicParameters { get; set; }
        public List<string> searchKeywords { get; set; }
        public Dictionary<string, Set> settings { get; set; }
    }

    public class YlfxLoadInfo : ActionReturnBase
    {
        public Dictionary<string, Root> roots { get; set; }
        public Dictionary<string, Set> settings { get; set; }
        public Dictionary<string, bool> reportInfo { get; set; }
        public string filterEndDate { get; set; }
    }

    public class ApiReturn
    {
        public int Code { get; set; }
        public ErrorMessage Msg { get; set; }
        public string Data { get; set; }
    }

    public class ErrorMessage
    {
        public int Type { get; set; }
        public string Text { get; set; }
        public string ErrorCode { get; set; }
    }

    /// <summary>
    /// The members take the default values 0 to 4 in order; ErrorMessage.Type is a plain int, and
    /// nothing here ties it to this enum.
    /// </summary>
    public enum EnumErrorType { None, Error, Warning, Information, RuntimeError }
}
