/*
 * Creates, updates, deletes and queries form reports across the report tables: basic row, format,
 * sheet data, keyword data, parameters and rejections. The per-table classes such as ReportBasic,
 * ReportFormat and ReportData supply the SQL text and parameters. CreateReport first derives a
 * report code of the form template-year-month-index and a report name. It then inserts the basic,
 * format and sheet rows in one transaction on the ReportBusinessEntity.Command session, and after
 * commit writes the keywords and refreshes the format and data caches. UpdateReport takes the same
 * transactional path, using a per-sheet upsert, and replaces the keywords after commit. The
 * counter field is instance state shared by CreateReport, which resets it, and CreateReportCode,
 * which advances it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using System.Data;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.EAP.FormReport.BE
{
    public class ReportEntity : ReportBusinessEntity
    {

        #region 成员
        /// <summary>
        /// Next index CreateCode receives when a generated code collides; CreateReport resets it to
        /// 1 before each search and CreateReportCode increments it per collision, so its value
        /// stays on the instance between calls.
        /// </summary>
        int counter = 1;
        #endregion

        #region 构造
        public ReportEntity()
        {
        }
        #endregion

        #region 操作
        /// <summary>
        /// Deletes every report whose EAP_ReportBasic row has the given SubSysId in one batch of
        /// six DELETE statements that all reuse the same subquery as their IN list; returns Del's
        /// result compared with zero, so zero affected rows still counts as success, or false after
        /// logging an exception.
        /// </summary>
        public bool DeleteBySubSysId(string SubSysId)
        {
            string whereStr;
            string sqlStr;
            try
            {
                // The id is embedded as a literal with single quotes doubled, so a'b becomes
                // 'a''b'; null becomes an empty string.
                whereStr = string.Format("select ReportID from {0} where SubSysId='{1}'", "EAP_ReportBasic", (SubSysId ?? string.Empty).Replace("'", "''"));
                // Placeholders: {0} the subquery, {1} the ReportID column, {2}-{7} table names,
                // {8} the ID column used only for the keyword table. EAP_ReportBasic ({7}) comes
                // last because each statement re-runs the subquery against it; deleting it earlier
                // would leave the later IN lists empty.
                string delMain = "\r\n" +
               "            Delete From {2} where {1} in({0});\r\n" +
               "            Delete From {3} where {1} in({0});\r\n" +
               "            Delete From {4} where {8} in({0});\r\n" +
               "            Delete From {5} where {1} in({0});\r\n" +
               "            Delete From {6} where {1} in({0});\r\n" +
               "            Delete From {7} where {1} in({0});\r\n" +
               "            ";
                sqlStr = string.Format(delMain, whereStr, "ReportID", "EAP_ReportReject", "EAP_ReportParameter", "EAP_ReportKeyWordsData",
                    "EAP_ReportData", "EAP_ReportFormat", "EAP_ReportBasic", "ID");
                return Del(sqlStr) >= 0;
            }
            catch (Exception ex)
            {
                ReportBusinessEntity.WiteLog(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes one report by joining the Delete statements from each table's static
        /// SqlStringHelper with semicolons, child tables first and ReportBasic last, and running
        /// them in a single Del call; false on exception or when Del returns zero or less.
        /// </summary>
        public bool DeleteReport(Guid reportID)
        {
            int _Return = 0;
            try
            {
                string SqlSttringTemp = "";
                SqlSttringTemp = ReportReject.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);
                SqlSttringTemp = SqlSttringTemp + ";" + ReportParameter.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);
                SqlSttringTemp = SqlSttringTemp + ";" + ReportKeyWordsData.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);
                SqlSttringTemp = SqlSttringTemp + ";" + ReportData.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);
                SqlSttringTemp = SqlSttringTemp + ";" + ReportFormat.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);
                SqlSttringTemp = SqlSttringTemp + ";" + ReportBasic.SqlStringHelper(reportID, ReportBusinessEntity.BEOperateType.Delete);

                _Return = this.Del(SqlSttringTemp);
            }
            catch (Exception _exception)
            {
                ReportBusinessEntity.WiteLog(_exception.Message);
                return false;
            }
            if (_Return <= 0)
                return false;
            return true;
        }
        //报表的名称是对报表名称进行赋值。
        private void CreateReportName(List<ReportBasicDTO> dtoList, ReportBasicDTO basicDTO, ref string OlderName)
        {
            // dtoList is not read; the name handed back is whatever basicDTO.ReportName holds at
            // call time, which in CreateReport's Final branch is the template name set just
            // before.
            OlderName = basicDTO.ReportName;

        }
        //报表代码是对报表的代码进行判断，如果重复的话，则要进行编码，这里设置一个全局的计数器，用来增加编码
        private void CreateReportCode(List<ReportBasicDTO> dtoList, ReportBasicDTO basicDTO, ref string OlderCode, string templateCode, List<ReportKeyWordsDataDTO> keyList)
        {
            // Compares OlderCode case-insensitively with every entry; on a hit it builds the code
            // for the current counter, advances counter and recurses over the whole list, so the
            // search repeats until a code matches nothing. After a recursive call returns, the
            // outer loop keeps comparing the remaining entries with the updated code. Trace with
            // existing T-Y-03-01 and counter 1: the hit rebuilds T-Y-03-01 (counter still 1),
            // counter becomes 2, the recursion hits again and builds T-Y-03-02, counter becomes 3,
            // and with no further match that code is kept.
            foreach (ReportBasicDTO dto in dtoList)
            {
                if (string.Compare(dto.ReportCode, OlderCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    OlderCode = CreateCode(templateCode, counter, keyList);
                    counter++;
                    CreateReportCode(dtoList, basicDTO, ref OlderCode, templateCode, keyList);
                }
            }
        }
        /// <summary>
        /// 新建报表的时候为Code赋值
        /// </summary>
        /// <param name="templateCode"></param>
        /// <param name="index">序号</param>
        /// <param name="keyList">字段</param>
        /// <returns></returns>
        public string CreateCode(string templateCode, int index, List<ReportKeyWordsDataDTO> keyList)
        {
            // Builds templateCode-year-month-index. Year and month come from the keywords named
            // keyyear and KeyMonth (case-insensitive, last match wins). When either is missing or
            // empty, the period service's year or period for the session user's LoginDate is used.
            // Example: templateCode T, KeyMonth "3", index 7 gives T-year-03-07.
            UserSession _userSession = ((UserSession)(SessionManager.getSession()));
            UserInfo _user = ((UserInfo)(_userSession["UserInfo"]));
            IPeriodService _perdioService = ServiceFactory.getService<IPeriodService>();
            string keyyear = "";
            string keyMonth = "";
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                if (string.Compare(dto.KeyName, "keyyear", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    keyyear = dto.KeyValue;
                }
                if (string.Compare(dto.KeyName, "KeyMonth", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    keyMonth = dto.KeyValue;
                }
            }
            if (keyyear == "")
            {
                // Fallback only when no keyword supplied a year, or it was empty.
                int year = _perdioService.GetYear(_user.LoginDate);
                keyyear = year.ToString();
            }
            if (keyMonth == "")
            {
                int period = _perdioService.GetPeriod(_user.LoginDate);
                keyMonth = period.ToString();

            }
            // Single-character months get a leading zero: "3" becomes "03", while "12" stays as it
            // is.
            keyMonth = keyMonth.Length > 1 ? keyMonth : "0" + keyMonth;
            string indexStr = "";
            // Indexes up to 9 are padded to two digits (7 gives "07"); 10 and above are used as
            // they are (12 gives "12").
            indexStr = index > 9 ? index.ToString() : "0" + index.ToString();
            return templateCode + "-" + keyyear + "-" + keyMonth + "-" + indexStr;
        }

        /// <summary>
        /// Checks the basic DTO with ReportBasic.onCreate, assigns code and name according to
        /// ReportFlag, then inserts the basic row, the format row and one row per sheet inside one
        /// transaction; returns true only when the final _Return is positive.
        /// </summary>
        public bool CreateReport(ReportBasicDTO _ReportBasicDTO, ReportFormatDTO _ReportFormatDTO,
            List<ReportDataDTO> reportDataDTOList, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            if (!new ReportBasic().onCreate(_ReportBasicDTO))
            { return false; }
            int _Return = -1;
            string reportId = _ReportBasicDTO.ReportID;
            //重新获得额报表模板
            ReportTemplateBasicDTO template = new ReportTemplateBasicDTO();
            // Runs outside the try block, so a TemplateId that is null or not in Guid format
            // raises its exception to the caller instead of returning false.
            template = new ReportTemplateBasic().GetTemplateBasicByTemplateID(new Guid(_ReportBasicDTO.TemplateId));
            //报表的编码和名称初始化(编码其实是用的模板)。
            _ReportBasicDTO.ReportCode = template.Code;
            string tempName = "";
            string tempCode = "";
            // The Approved and Reject branches do the same work: the name stays as given, and the
            // code starts at CreateCode with index 1 and is then de-duplicated against all
            // reports. The template-filtered dtoList only feeds CreateReportName.
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.Approved)//已审批状态  
            {
                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetReportBasicByTemplateID(new Guid(_ReportBasicDTO.TemplateId));
                tempCode = CreateCode(template.Code, counter, keyWordsList);
                tempName = _ReportBasicDTO.ReportName;
                this.CreateReportName(dtoList, _ReportBasicDTO, ref tempName);
                _ReportBasicDTO.ReportName = tempName;
                //代码要考虑比模板多的时候
                counter = 1;
                List<ReportBasicDTO> dtoAllList = new List<ReportBasicDTO>();
                dtoAllList = new ReportBasic().GetAllReportBasic();
                _ReportBasicDTO.ReportCode = tempCode;
                this.CreateReportCode(dtoAllList, _ReportBasicDTO, ref tempCode, template.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = tempCode;
            }
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.Reject)//已退回状态  
            {
                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetReportBasicByTemplateID(new Guid(_ReportBasicDTO.TemplateId));
                tempCode = CreateCode(template.Code, counter, keyWordsList);
                tempName = _ReportBasicDTO.ReportName;
                this.CreateReportName(dtoList, _ReportBasicDTO, ref tempName);
                _ReportBasicDTO.ReportName = tempName;
                //代码要考虑比模板多的时候
                counter = 1;
                List<ReportBasicDTO> dtoAllList = new List<ReportBasicDTO>();
                dtoAllList = new ReportBasic().GetAllReportBasic();
                _ReportBasicDTO.ReportCode = tempCode;
                this.CreateReportCode(dtoAllList, _ReportBasicDTO, ref tempCode, template.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = tempCode;
            }
            // Final differs in two ways: the de-duplication runs before the name step, and the
            // name is replaced by the template's name.
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.Final)//已NC服务器状态  
            {
                counter = 1;
                tempCode = CreateCode(template.Code, counter, keyWordsList);
                // This assignment is overwritten by the de-duplicated code a few lines later.
                _ReportBasicDTO.ReportCode = template.Code;
                //代码要考虑比模板多的时候
                counter = 1;
                List<ReportBasicDTO> dtoAllList = new List<ReportBasicDTO>();
                dtoAllList = new ReportBasic().GetAllReportBasic();
                this.CreateReportCode(dtoAllList, _ReportBasicDTO, ref tempCode, template.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = tempCode;

                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetReportBasicByTemplateID(new Guid(_ReportBasicDTO.TemplateId));
                _ReportBasicDTO.ReportName = template.TemplateName;
                tempName = template.TemplateName;
                this.CreateReportName(dtoList, _ReportBasicDTO, ref tempName);
                _ReportBasicDTO.ReportName = tempName;

            }

            // All statement text is built before the transaction starts; the basic insert carries
            // no parameters, while the format insert uses sqlParametersOfFormat.
            string _SqlStringTemp = new ReportBasic().SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportBasicDTO);
            string _SqlStringTemp2 = new ReportFormat().SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportFormatDTO);
            SqlParameter[] sqlParametersOfFormat = new ReportFormat().CreateSqlParameter(_ReportFormatDTO);
            // Shared session from the base class; the finally block clears its parameters and
            // closes it so a later call starts clean.
            DBSession _DBSessionConnection = ReportBusinessEntity.Command;
            try
            {
                _DBSessionConnection.beginTransaction();
                _Return = _DBSessionConnection.executeNonQuery(_SqlStringTemp);
                // The format row is inserted only after the basic insert affected rows, and
                // _Return then holds the format result.
                if (_Return > 0)
                {
                    _Return = _DBSessionConnection.executeNonQuery(_SqlStringTemp2, sqlParametersOfFormat);
                }
                //批量插入 DTO列表                
                foreach (ReportDataDTO dataDTO in reportDataDTOList)
                {
                    _SqlStringTemp = new ReportData().SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, dataDTO);
                    SqlParameter[] sqlParametersOfData = new ReportData().CreateSqlParameter(dataDTO);
                    // Data rows are skipped once _Return is not positive; per-row results never
                    // reach _Return, so only the basic and format results decide commit or
                    // rollback.
                    if (_Return <= 0)
                        break;
                    _DBSessionConnection.executeNonQuery(_SqlStringTemp, sqlParametersOfData);
                }
                if (_Return < 1)
                {
                    _DBSessionConnection.rollback();
                    _Return = -1;
                }
                else
                {
                    _DBSessionConnection.commit();
                    // Keywords and caches are written after commit, outside the transaction.
                    new ReportKeyWordsData().CreateReportKeyValue(keyWordsList);
                    new ReportData().UpdateCahce(reportDataDTOList, reportId);
                    List<ReportFormatDTO> formatDTOList = new List<ReportFormatDTO>();
                    formatDTOList.Add(_ReportFormatDTO);
                    new ReportFormat().UpdateCahce(formatDTOList);
                }
            }
            catch (Exception ex)
            {
                _DBSessionConnection.rollback();
                _Return = -1;
                ReportBusinessEntity.WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                _DBSessionConnection.Command.Parameters.Clear();
                _DBSessionConnection.close();
            }
            if (_Return <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Same check and transaction as CreateReport, but with updates. The basic and format rows
        /// are updated, and each sheet is upserted by ReportID and Sheet. Keyword data is replaced
        /// after commit.
        /// </summary>
        public bool UpdateReport(ReportBasicDTO _ReportBasicDTO, ReportFormatDTO _ReportFormatDTO,
            List<ReportDataDTO> reportDataDTOList, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            if (!new ReportBasic().onCreate(_ReportBasicDTO))
            { return false; }
            int _Return = -1;
            string reportId = _ReportBasicDTO.ReportID;
            string _SqlStringTemp = new ReportBasic().SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportBasicDTO);
            string _SqlStringTemp2 = new ReportFormat().SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportFormatDTO);
            SqlParameter[] sqlParametersOfFormat = new ReportFormat().CreateSqlParameter(_ReportFormatDTO);

            StringBuilder temp = new StringBuilder();
            DBSession _DBSessionConnection = ReportBusinessEntity.Command;
            try
            {
                _DBSessionConnection.beginTransaction();
                _Return = _DBSessionConnection.executeNonQuery(_SqlStringTemp);
                if (_Return > 0)
                {
                    _Return = _DBSessionConnection.executeNonQuery(_SqlStringTemp2, sqlParametersOfFormat);
                }
                //批量Update DTO列表
                foreach (ReportDataDTO dataDTO in reportDataDTOList)
                {
                    temp = new StringBuilder();
                    // @ReportID and @Sheet come from the sheet's CreateSqlParameter, and both the
                    // insert and update branches of the batch share that parameter set.
                    temp.Append(" If Not Exists(Select ReportID From EAP_ReportData Where ReportID= @ReportID And Sheet= @Sheet)\r\n  Begin \r\n");
                    temp.Append(new ReportData().SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, dataDTO)).Append("\r\n");
                    temp.Append("End \r\n Else \r\n Begin\r\n");
                    temp.Append(new ReportData().SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, dataDTO)).Append("\r\n");
                    temp.Append("End \r\n");
                    SqlParameter[] sqlParametersOfData = new ReportData().CreateSqlParameter(dataDTO);
                    _SqlStringTemp = temp.ToString();
                    if (_Return > 0)
                    {

                        _Return = _DBSessionConnection.executeNonQuery(_SqlStringTemp, sqlParametersOfData);
                    }

                    // A sheet that affects no rows rolls back and closes the session here, sets -1
                    // and leaves the loop; the check after the loop then sees -1.
                    if (_Return < 1)
                    {
                        _DBSessionConnection.rollback();
                        _DBSessionConnection.Command.Parameters.Clear();
                        _DBSessionConnection.close();
                        ReportBusinessEntity.WiteLog(_SqlStringTemp + " At BE.ReportEntity.CreateReport");
                        _Return = -1;
                        break;
                    }

                }
                if (_Return < 1)
                {
                    _DBSessionConnection.rollback();
                    _Return = -1;
                }
                else
                {
                    _DBSessionConnection.commit();
                    // The data cache is refreshed only when sheets were passed; the format cache
                    // always is.
                    if (reportDataDTOList.Count > 0)
                        new ReportData().UpdateCahce(reportDataDTOList, reportId);
                    List<ReportFormatDTO> formatDTOList = new List<ReportFormatDTO>();
                    formatDTOList.Add(_ReportFormatDTO);
                    new ReportFormat().UpdateCahce(formatDTOList);
                    //先删除，再创建
                    new ReportKeyWordsData().DeleteReportKeyWordsData(new Guid(reportId));
                    new ReportKeyWordsData().CreateReportKeyValue(keyWordsList);
                }
            }
            catch (Exception ex)
            {
                _DBSessionConnection.rollback();
                _Return = -1;
                ReportBusinessEntity.WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                _DBSessionConnection.Command.Parameters.Clear();
                _DBSessionConnection.close();
            }
            if (_Return <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 分开分割报表的查询条件
        /// </summary>
        /// <param name="keyWhere"></param>
        /// <param name="constWhere"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByWhere(string constWhere, string keyWhere, string templateId)
        {
            string totalWhere = "";
            string sqlString = "";
            string templateIdValue = QuoteValue(templateId);
            List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
            if (keyWhere.Length > 1)
            {
                totalWhere = "and ReportID in (select Distinct ID From EAP_ReportKeyWordsData Where " + keyWhere + ") ";
            }
            if (constWhere.Length > 1)
            {
                if (totalWhere.Length > 1)
                {
                    // Example: constWhere ReportFlag=1, keyWhere KeyName='a' and template x give
                    // ...Where ReportFlag=1 And TemplateId='x'and ReportID in (select Distinct ID
                    // From EAP_ReportKeyWordsData Where KeyName='a').
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And TemplateId='" + templateIdValue + "'" + totalWhere;
                }
                else
                {
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And TemplateId='" + templateIdValue + "'";
                }

                UFTable table = ReportBusinessEntity.GetData(sqlString);
                dtoList = FormReportAdapter<ReportBasicDTO>.AdaptToList(table);
                return dtoList;
            }
            else
            {

                if (totalWhere.Length > 1)
                {
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where TemplateId='" + templateIdValue + "'" + totalWhere;
                    UFTable table = ReportBusinessEntity.GetData(sqlString);
                    dtoList = FormReportAdapter<ReportBasicDTO>.AdaptToList(table);
                    return dtoList;
                }
                else
                {
                    return new ReportBasic().GetReportBasicByTemplateID(new Guid(templateId));
                }


            }

        }
        /// <summary>
        /// 分开分割报表的查询条件
        /// </summary>
        /// <param name="keyWhere"></param>
        /// <param name="constWhere"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByWhere(string constWhere, string keyWhere, ReportSubSysDTO reportSubSysDTO)
        {
            string totalWhere = "";
            string sqlString = "";
            // The DTO is turned into text with Convert.ToString, so the value compared with
            // SubSysId is whatever the DTO's ToString returns.
            string subSysIdValue = QuoteValue(reportSubSysDTO);
            List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
            if (keyWhere.Length > 1)
            {
                totalWhere = "and ReportID in (" + keyWhere + ") ";
            }
            if (constWhere.Length > 1)
            {
                if (totalWhere.Length > 1)
                {
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And SubSysId='" +
                        subSysIdValue + "'" + totalWhere;
                }
                else
                {
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And SubSysId='" +
                        subSysIdValue + "'";
                }

                UFTable table = ReportBusinessEntity.GetData(sqlString);
                dtoList = FormReportAdapter<ReportBasicDTO>.AdaptToList(table);
                return dtoList;
            }
            else
            {

                if (totalWhere.Length > 1)
                {
                    sqlString = ReportBasic.GetSelectSqlMain() + " Where SubSysId='" + subSysIdValue + "'" + totalWhere;
                    UFTable table = ReportBusinessEntity.GetData(sqlString);
                    dtoList = FormReportAdapter<ReportBasicDTO>.AdaptToList(table);
                    return dtoList;
                }
                else
                {
                    return new ReportBasic().GetReportBasicBySubSysID(reportSubSysDTO);
                }


            }

        }

        /// <summary>
        /// Convert.ToString turns null into an empty string; single quotes are doubled for use
        /// inside a quoted SQL literal.
        /// </summary>
        private static string QuoteValue(object value)
        {
            return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
        }
        #endregion
        /// <summary>
        /// Sets Rows and Cols of one sheet. The three ints are concatenated into the SQL, and only
        /// reportId is passed as a parameter. The transaction commits even when no row matched, but
        /// then the method returns false because _Return is zero.
        /// </summary>
        public bool UpdateSize(string reportId, int cols, int rows, int sheet)
        {
            int _Return = 0;
            string sql = "";
            DBSession _DBSessionConnection = ReportBusinessEntity.Command;
            try
            {
                _DBSessionConnection.beginTransaction();
                sql = "Update EAP_ReportData Set Rows=" + rows + ",Cols=" + cols + " Where ReportID=@ReportID and Sheet=" + sheet;
                SqlParameter[] _sqlParameters = new SqlParameter[1];
                _sqlParameters[0] = new SqlParameter("@ReportID", SqlDbType.VarChar);
                _sqlParameters[0].Value = reportId ?? string.Empty;
                _Return = _DBSessionConnection.executeNonQuery(sql, _sqlParameters);
                _DBSessionConnection.commit();
            }
            catch (Exception _exception)
            {
                _DBSessionConnection.rollback();
                _Return = -1;
                ReportBusinessEntity.WiteLog(_exception.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                _DBSessionConnection.Command.Parameters.Clear();
                _DBSessionConnection.close();
            }

            if (_Return <= 0)
                return false;
            return true;
        }

        /// <summary>
        ///
        /// 判断数据库中是否有报表
        /// </summary>
        /// <returns></returns>
        public bool ExistReport()
        {
            // True when at least one report has a code greater than the empty string; NULL or
            // empty codes do not count.
            string sqlStr = "select Top 1 1  From EAP_ReportBasic  where ReportCode>''";
            return  HasRow(sqlStr);
        }
    }
}
