/*
 * Adapts the base ReportData to this library. Each SQL helper converts the local operate type to
 * the inherited enum and lets the base class build the statement. It then replaces the base cache
 * key with EAP_ReportData wherever that key appears in the text. UpdateCahce stores a report's
 * data list under that key in the shared report cache.
 */
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 报表数据：即 046 的 ReportData（Ufida.T.TUFO.FormReport.BE），这里只把本库的 BEOperateType 与实体列表交给它；
    /// 046 以缓存键作表名（TUFO_ReportData），本库的报表数据在 EAP_ReportData（ReportEntity 查、删的表）。
    /// </summary>
    public class ReportData : Ufida.T.TUFO.FormReport.BE.ReportData
    {
        /// <summary>
        /// Hides the inherited key. The SQL helpers use both: they search for the base value and
        /// replace it with this one.
        /// </summary>
        public new const string cacheKey = "EAP_ReportData";

        public static string SqlStringHelper(object reportID, ReportBusinessEntity.BEOperateType _BEOperateType)
        {
            // The local enum value is converted to the inherited BEOperateType by its underlying
            // value before the inherited static overload runs.
            return SqlStringHelper(reportID, (BEOperateType)_BEOperateType).Replace(Ufida.T.TUFO.FormReport.BE.ReportData.cacheKey, cacheKey);
        }

        public string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportDataDTO _ReportDataDTO)
        {
            return base.SqlStringHelper((BEOperateType)_BEOperateType, _ReportDataDTO).Replace(Ufida.T.TUFO.FormReport.BE.ReportData.cacheKey, cacheKey);
        }

        internal void UpdateCahce(List<ReportDataDTO> _List, string reportID)
        {
            System.Collections.Hashtable _HashTable = Ufida.T.TUFO.FormReport.BE.FormReportCacheManager.GetData(cacheKey);
            // Replaces the whole cached list for this report ID, converting each item to the base
            // library's DTO type. The table is then written back with Update.
            _HashTable[reportID] = _List.ConvertAll(d => (Ufida.T.TUFO.FormReport.DTO.ReportDataDTO)d);
            Ufida.T.TUFO.FormReport.BE.FormReportCacheManager.Update(cacheKey, _HashTable);
        }
    }
}
