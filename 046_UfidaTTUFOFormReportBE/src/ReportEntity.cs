/*
 * Runs whole-report operations over the TUFO report tables. It deletes a report's rows across
 * several tables, builds report codes from a template code plus year, period and a two-digit
 * sequence, and writes a new or edited report's basic row, format blob and per-sheet data rows
 * inside one database transaction. Create and update follow the same path: the basic-row statement
 * runs first, then the format statement, then each data row. The work is committed only if the
 * checked row counts stayed positive, and the format, data and keyword caches are refreshed only
 * after the commit. The counter field carries the sequence number between CreateCode and the
 * recursive CreateReportCode, so it is reset to 1 before each code search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.TUFO.FormReport.DTO;



using Ufida.T.EAP.Data;

using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.PeriodSetting.Interface;


namespace Ufida.T.TUFO.FormReport.BE
{
    /// TUFO_ReportEntity的实体类
    public class ReportEntity : ReportBusinessEntity
    {
        public ReportEntity() { }

        /// <summary>
        /// Doubles single quotes so the value can sit inside an N'...' literal. A null value yields
        /// null, which string concatenation turns into empty text.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public bool DeleteBySubSysId(string SubSysId)
        {
            try
            {
            // The ID subquery is repeated in every delete, and the ReportBasic delete comes last.
            // The child tables are cleared while the basic rows that the subquery reads still
            // exist; deleting ReportBasic first would leave every later subquery empty.
            string sql1 = string.Format("select ID from {0} where SubSysId=N'{1}'",ReportBasic.cacheKey,EscapeSql(SubSysId));
            // Placeholders 1 and 7 both receive ReportReject's report-ID column name, while 2
            // through 6 are the table names in delete order.
            string sql=string.Format(@"
            Delete From {2} where {1} in({0});            
            Delete From {3} where {7} in({0});
            Delete From {4} where {1} in({0});
            Delete From {5} where {1} in({0});
            Delete From {6} where ID in({0});
            ",sql1,ReportReject.cacheKey_ReportID,ReportReject.cacheKey,ReportKeyWordsData.cacheKey,ReportData.cacheKey,ReportFormat.cacheKey,ReportBasic.cacheKey,ReportReject.cacheKey_ReportID);
                // Any result of zero or more counts as success here, whereas DeleteReport needs a
                // positive count.
                return Del(sql) >= 0;
            }
            catch (Exception ex)
            {
                WiteLog(ex.Message);
                return false;
            }

        }

        public bool DeleteReport(object reportID)
        {
            int iResult = 0;
            try
            {
                string strDelete = string.Empty;
                // Each helper returns the delete text for this one report, with the child tables
                // first and ReportBasic last. The parts are joined with semicolons and sent as one
                // batch to Del.
                strDelete = ReportReject.SqlStringHelper(reportID, BEOperateType.Delete);
                strDelete += ";" + ReportFormulaValue.SqlStringHelper(reportID, BEOperateType.Delete);
                strDelete += ";" + ReportKeyWordsData.SqlStringHelper(reportID, DTO.ReportKeyWordsDataTypeDTO.ReportKeyWordsData, BEOperateType.Delete);
                strDelete += ";" + ReportData.SqlStringHelper(reportID, BEOperateType.Delete);
                strDelete += ";" + ReportFormat.SqlStringHelper(reportID, BEOperateType.Delete);
                strDelete += ";" + ReportBasic.SqlStringHelper(reportID, BEOperateType.Delete);

                iResult= Del(strDelete);
            }
            catch (Exception ex)
            {
                WiteLog(ex.Message);
                return false;
            }
            // A count of zero is reported as failure, as is an exception.
            if (iResult <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Sets the ref argument to the request's own ReportName.
        /// </summary>
        private void CreateReportName(List<DTO.ReportBasicDTO> dtoList, ReportBasicDTO basicDTO, ref string OlderName)
        {
            OlderName = basicDTO.ReportName;
        }

        /// <summary>
        /// Next sequence number used by CreateReportCode. It is instance state that persists
        /// between calls, so CreateReport sets it back to 1 before each code search.
        /// </summary>
        private int counter = 1;
        /// <summary>
        /// Compares every existing code case-insensitively with OlderCode. On a match it rebuilds
        /// the code with the current counter, increments the counter and recurses over the whole
        /// list. The search ends only when a pass finds no match, and the outer loop then continues
        /// with the updated code. Example: with codes ending -01 and -02 taken and counter at 1,
        /// the first clash rebuilds -01 and moves the counter to 2, the next gives -02, and then
        /// -03 matches nothing.
        /// </summary>
        private void CreateReportCode(List<DTO.ReportBasicDTO> dtoList, ReportBasicDTO basicDTO, ref string OlderCode, string templateCode, List<ReportKeyWordsDataDTO> keyList)
        {
            foreach (ReportBasicDTO odto in dtoList)
            {
                if (string.Compare(odto.ReportCode, OlderCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    OlderCode = CreateCode(templateCode, counter, keyList);
                    counter++;
                    CreateReportCode(dtoList, basicDTO, ref OlderCode, templateCode, keyList);
                }
            }
        }

        /// <summary>
        /// Returns templateCode-year-month-sequence. Year and month come from keyword entries named
        /// keyyear and KeyMonth, matched case-insensitively, and the last match wins. Any that are
        /// missing fall back to the period service's year and period for the current user's
        /// LoginDate.
        /// </summary>
        public string CreateCode(string templateCode, int index, List<ReportKeyWordsDataDTO> keyList)
        {
            SessionManager.getSession();
            UserInfo o = (UserInfo)EAP.DataStruct.Context.TPContext.Current.User;
            IPeriodService perService = ServiceFactory.getService<IPeriodService>();

            string kyear = string.Empty;
            string kmonth = string.Empty;
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                if (string.Compare(dto.KeyName, "keyyear", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    kyear = dto.KeyValue;
                }
                if (string.Compare(dto.KeyName, "KeyMonth", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    kmonth = dto.KeyValue;
                }
            }

            if (kyear == string.Empty)
                kyear = perService.GetYear(o.LoginDate).ToString();
            if (kmonth == string.Empty)
                kmonth = perService.GetPeriod(o.LoginDate).ToString();
            // Pads the month to two characters, so 3 becomes 03 and 12 stays 12.
            kmonth = kmonth.Length > 1 ? kmonth : "0" + kmonth;

            string lastPart = string.Empty;
            // Index 0 leaves the last part empty, so the code ends in a bare hyphen. Indexes 1 to
            // 9 become 01 to 09, and 10 or more are used as is. Example: template R1, month 3 and
            // index 12 give R1-<year>-03-12.
            if (index > 0)
                lastPart = index > 9 ? index.ToString() : "0" + index.ToString();
            return templateCode + "-" + kyear + "-" + kmonth + "-" + lastPart;
        }

        /// <summary>
        /// Passing index 0 gives the prefix templateCode-year-month- with an empty sequence part.
        /// </summary>
        public string GetReportCodeNoIndex(string templateCode, List<ReportKeyWordsDataDTO> keyList)
        {
            return CreateCode(templateCode, 0, keyList);
        }
        
        /// <summary>
        /// 根据模板文件创建应用。实际是从模板对象将数据复制到请求对象。
        /// </summary>
        /// <param name="_ReportBasicDTO">请求对象</param>
        public bool CreateReport(ReportBasicDTO _ReportBasicDTO, ReportFormatDTO _ReportFormatDTO, List<ReportDataDTO> reportDataDTOList, List<ReportKeyWordsDataDTO> keyWordsList)
        {

            // ReportBasic.onCreate gates the whole operation; a false result returns before any
            // database work.
            ReportBasic rb=new ReportBasic();
            if (!rb.onCreate(_ReportBasicDTO))
                return false;
            int iResult = -1;
            string id = _ReportBasicDTO.ReportID;

            ReportTemplateBasicDTO templateBasicDTO = new ReportTemplateBasicDTO();
            ReportTemplateBasic templateBasic = new ReportTemplateBasic();
            // The template's Code seeds ReportCode and is the prefix of every generated code.
            templateBasicDTO = templateBasic.GetTemplateBasicByTemplateID(_ReportBasicDTO.TemplateId);
            
            _ReportBasicDTO.ReportCode = templateBasicDTO.Code;


            string _ReportCode = string.Empty;
            string _ReportName = string.Empty;
            // Report and ReportCell take identical steps. The requested name is kept, a code with
            // sequence 01 is generated, and it is then advanced past every code already used by
            // any report.
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.Report)
            {

                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetReportBasicByTemplateID(_ReportBasicDTO.TemplateId);
                _ReportCode = this.CreateCode(templateBasicDTO.Code, counter, keyWordsList);

                _ReportName = _ReportBasicDTO.ReportName;
                this.CreateReportName(dtoList, _ReportBasicDTO,ref _ReportName);
                _ReportBasicDTO.ReportName = _ReportName;

                counter = 1;
                List<ReportBasicDTO> alldtoList = new List<ReportBasicDTO>();
                alldtoList = new ReportBasic().GetAllReportBasic();
                _ReportBasicDTO.ReportCode = _ReportCode;
                this.CreateReportCode(alldtoList, _ReportBasicDTO, ref _ReportCode,templateBasicDTO.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = _ReportCode;

            }
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.ReportCell)
            {
                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetReportBasicByTemplateID(_ReportBasicDTO.TemplateId);
                _ReportCode = this.CreateCode(templateBasicDTO.Code, counter, keyWordsList);

                _ReportName = _ReportBasicDTO.ReportName;
                this.CreateReportName(dtoList, _ReportBasicDTO,ref _ReportName);
                _ReportBasicDTO.ReportName = _ReportName;

                counter = 1;
                List<ReportBasicDTO> alldtoList = new List<ReportBasicDTO>();
                alldtoList = new ReportBasic().GetAllReportBasic();
                _ReportBasicDTO.ReportCode = _ReportCode;
                this.CreateReportCode(alldtoList, _ReportBasicDTO, ref _ReportCode, templateBasicDTO.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = _ReportCode;
            }
            // TemplteForm searches for the code the same way but replaces the name with the
            // template's Name.
            if (_ReportBasicDTO.ReportFlag == ReportFlagDTO.TemplteForm)
            {
                counter = 1;
                _ReportCode = this.CreateCode(templateBasicDTO.Code, counter, keyWordsList);
                // This placeholder value is overwritten once CreateReportCode has chosen a free
                // code.
                _ReportBasicDTO.ReportCode = templateBasicDTO.Code;

                counter = 1;
                List<ReportBasicDTO> dtoList = new List<ReportBasicDTO>();
                dtoList = new ReportBasic().GetAllReportBasic();
                this.CreateReportCode(dtoList, _ReportBasicDTO, ref _ReportCode, templateBasicDTO.Code, keyWordsList);
                _ReportBasicDTO.ReportCode = _ReportCode;

                counter = 1;
                List<ReportBasicDTO> alldtoList = new List<ReportBasicDTO>();
                alldtoList = new ReportBasic().GetReportBasicByTemplateID(_ReportBasicDTO.TemplateId);

                _ReportBasicDTO.ReportName = templateBasicDTO.Name;
                _ReportName = templateBasicDTO.Name;
                this.CreateReportName(alldtoList, _ReportBasicDTO, ref _ReportName);
                _ReportBasicDTO.ReportName = _ReportName;
                

            }

            
            string sql = new ReportBasic().SqlStringHelper(BEOperateType.Create, _ReportBasicDTO);
            string ReportFormatSql = new ReportFormat().SqlStringHelper(BEOperateType.Create, _ReportFormatDTO);
            SqlParameter[] sqlParameter = new ReportFormat().CreateSqlParameter(_ReportFormatDTO);

            // Every statement below runs on this one session and shares its transaction.
            Ufida.T.EAP.Dal.DBSession dBSession = Command;
            try
            {
                dBSession.beginTransaction();

                iResult = dBSession.executeNonQuery(sql);
                // The format insert runs only if the basic insert affected a row, and its result
                // then becomes the value that decides commit or rollback.
                if (iResult > 0)
                {
                    iResult = dBSession.executeNonQuery(ReportFormatSql, sqlParameter);
                }

                // Data inserts do not update iResult, so their counts do not affect the commit.
                // The loop stops early only if iResult was already non-positive.
                foreach (ReportDataDTO dataDTO in reportDataDTOList)
                {
                    sql = new ReportData().SqlStringHelper(BEOperateType.Create, dataDTO);
                    SqlParameter[] dataParameter = new ReportData().CreateSqlParameter(dataDTO);
                    if (iResult <= 0)
                        break;
                    dBSession.executeNonQuery(sql, dataParameter);
                }

                // Rolls back unless both the basic and format statements reported at least one
                // row.
                if (iResult < 1)
                {
                    dBSession.rollback();
                    iResult = -1;
                }
                else
                {
                    dBSession.commit();
                    // Keyword rows and caches are written only after the commit, so a rolled-back
                    // create leaves them untouched. The keyword insert runs outside the
                    // transaction.
                    new ReportKeyWordsData().CreateReportKeyValue(keyWordsList);
                    new ReportData().UpdateCahce(reportDataDTOList,id);
                    List<ReportFormatDTO> lstfdto = new List<ReportFormatDTO>();
                    lstfdto.Add(_ReportFormatDTO);
                    new ReportFormat().UpdateCahce(lstfdto);
                }
            }
            catch (Exception ex)
            {
                dBSession.rollback();
                iResult = -1;
                WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                // Clears parameters left on the session's command before closing, on both the
                // success and failure paths.
                dBSession.Command.Parameters.Clear();
                dBSession.close();
            }
            if (iResult <= 0)
                return false;
            return true;
        }

        public bool UpdateReport(ReportBasicDTO _ReportBasicDTO, ReportFormatDTO _ReportFormatDTO, List<ReportDataDTO> reportDataDTOList, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // The same onCreate gate as CreateReport; a false result returns before any database
            // work.
            if (!new ReportBasic().onCreate(_ReportBasicDTO))
                return false;
            int iResult = -1;
            string id = _ReportBasicDTO.ReportID;
            string sql = new ReportBasic().SqlStringHelper(BEOperateType.Update, _ReportBasicDTO);
            string ReportFormatSql = new ReportFormat().SqlStringHelper(BEOperateType.Update, _ReportFormatDTO);
            SqlParameter[] sqlParameter = new ReportFormat().CreateSqlParameter(_ReportFormatDTO);
            StringBuilder strBuilder = new StringBuilder();
            Ufida.T.EAP.Dal.DBSession dBSession = Command;
            try
            {
                dBSession.beginTransaction();

                iResult = dBSession.executeNonQuery(sql);

                if (iResult > 0)
                {
                    iResult = dBSession.executeNonQuery(ReportFormatSql, sqlParameter);
                }

                foreach (ReportDataDTO dataDTO in reportDataDTOList)
                {
                    // Each sheet row is upserted. An IF NOT EXISTS on ReportID and Sheet picks
                    // between ReportData's create and update statements, which share one parameter
                    // array.
                    strBuilder = new StringBuilder();
                    strBuilder.Append(" If Not Exists(Select ReportID From " + ReportData.cacheKey + " Where ReportID= N'" + EscapeSql(dataDTO.ReportID) + "' And Sheet=" + dataDTO.Sheet.ToString() + ")\r\n  Begin \r\n");
                    strBuilder.Append(new ReportData().SqlStringHelper(BEOperateType.Create, dataDTO)).Append("\r\n");
                    strBuilder.Append("End \r\n Else \r\n Begin\r\n");
                    strBuilder.Append(new ReportData().SqlStringHelper(BEOperateType.Update, dataDTO)).Append("\r\n");
                    strBuilder.Append("End \r\n");
                    SqlParameter[] dataParameter = new ReportData().CreateSqlParameter(dataDTO);
                    sql = strBuilder.ToString();
                    // After any zero count, the branch below rolls back, closes the session, logs
                    // the statement and leaves the loop.
                    if (iResult > 0)
                    {
                        iResult = dBSession.executeNonQuery(sql, dataParameter);
                    }
                    if (iResult < 1)
                    {
                        dBSession.rollback();
                        dBSession.Command.Parameters.Clear();
                        dBSession.close();
                        WiteLog(sql + " At BE.ReportEntity.CreateReport");
                        iResult = -1;
                        break;
                    }
                }
                if (iResult < 1)
                {
                    dBSession.rollback();
                    iResult = -1;
                }
                else
                {
                    dBSession.commit();
                    // The data cache is refreshed only when rows were sent. The keyword rows are
                    // then deleted and recreated from keyWordsList, outside the committed
                    // transaction.
                    if (reportDataDTOList.Count > 0)
                        new ReportData().UpdateCahce(reportDataDTOList,id);
                    List<ReportFormatDTO> lstfdto = new List<ReportFormatDTO>();
                    lstfdto.Add(_ReportFormatDTO);
                    new ReportFormat().UpdateCahce(lstfdto);
                    new ReportKeyWordsData().DeleteReportKeyWordsData(id);
                    new ReportKeyWordsData().CreateReportKeyValue(keyWordsList);
                }
            }
            catch (Exception ex)
            {
                dBSession.rollback();
                iResult = -1;
                WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                dBSession.Command.Parameters.Clear();
                dBSession.close();
            }
            if (iResult <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// constWhere and keyWhere are SQL fragments inserted as given; only templateId is
        /// quote-escaped. A fragment of length 0 or 1 counts as absent, and a null fragment throws
        /// at Length. keyWhere narrows results to report IDs found in the keyword table. With
        /// neither fragment present, the call falls back to GetReportBasicByTemplateID.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByWhere(string constWhere, string keyWhere, string templateId)
        {
            string strValue = string.Empty;
            string strWhere = string.Empty;
            List<ReportBasicDTO> lstbio = new List<ReportBasicDTO>();
            if (keyWhere.Length > 1)
            {
                strValue = "and ID in (select Distinct ReportID From " + ReportKeyWordsData.cacheKey + " Where " + keyWhere + ") ";
            }

            if (constWhere.Length > 1)
            {
                if (strValue.Length > 1)
                {
                        strWhere = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And TemplateId=N'" + EscapeSql(templateId) + "'" + strValue;
                }
                else
                {
                    strWhere = ReportBasic.GetSelectSqlMain() + " Where " + constWhere + " And TemplateId=N'" + EscapeSql(templateId) + "'";
                }
                return FormReportAdapter<ReportBasicDTO>.AdaptToList(ReportBusinessEntity.GetData(strWhere));
            }
            if (strValue.Length > 1)
            {
                strWhere = ReportBasic.GetSelectSqlMain() + " Where TemplateId=N'" + EscapeSql(templateId) + "'" + strValue;
                return FormReportAdapter<ReportBasicDTO>.AdaptToList(ReportBusinessEntity.GetData(strWhere));
            }

            return new ReportBasic().GetReportBasicByTemplateID(templateId);

        }

        /// <summary>
        /// Here keyWhere is placed directly inside ID in (...), so it must itself be a subquery or
        /// an ID list. An empty constWhere becomes 1=1. A SubSysId filter is added unless
        /// reportSubSysDTO's string form is 0. Results are sorted by ReportName and then
        /// ReportCode, both descending.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByWhere(string constWhere, string keyWhere, ReportSubSysDTO reportSubSysDTO)
        {
            string strValue = string.Empty;
            string strWhere = string.Empty;
            List<ReportBasicDTO> lstbio = new List<ReportBasicDTO>();
            if (keyWhere.Length > 1)
            {
                strValue = "and ID in (" + keyWhere + ") ";
            }
            constWhere = string.IsNullOrEmpty(constWhere) ? " 1=1 " : constWhere;
                strWhere = ReportBasic.GetSelectSqlMain() + " Where " + constWhere;
            if (reportSubSysDTO.ToString() != "0")
            {
                strWhere += " And SubSysId=N'" + reportSubSysDTO.ToString() + "' ";
            }
            strWhere += strValue.Length>1? strValue:string.Empty;
            strWhere += " order by ReportName desc, ReportCode desc ";
           return  FormReportAdapter<ReportBasicDTO>.AdaptToList(ReportBusinessEntity.GetData(strWhere));
        }

        /// <summary>
        /// 更新数据报表的行、列、表数
        /// </summary>
        /// <param name="reportId">报表ID</param>
        /// <param name="cols">列数</param>
        /// <param name="rows">行数</param>
        /// <param name="sheet">表页数</param>
        public bool UpdateSize(string reportId, int cols, int rows, int sheet)
        {
            // Changes Rows and Cols on one sheet's ReportData row. The method returns false when
            // no row matched, giving a count of 0, or when an exception caused a rollback.
            int iResult = 0;
            string sql = string.Empty;
            Ufida.T.EAP.Dal.DBSession dBSession = Command;
            try
            {
                dBSession.beginTransaction();

                sql = "Update " + ReportData.cacheKey + " Set Rows=" + rows.ToString() + ",Cols=" + cols.ToString() + " Where ReportID=N'" + EscapeSql(reportId) + "' and Sheet=" + sheet.ToString();
                iResult = dBSession.executeNonQuery(sql);
                dBSession.commit();
            }
            catch (Exception ex)
            {
                dBSession.rollback();
                iResult = -1;
                WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                dBSession.Command.Parameters.Clear();
                dBSession.close();
            }
            if (iResult <= 0)
                return false;
            return true;
        }

        public bool ExistReport()
        {
            // True when any basic row has a non-empty ReportCode; the comparison >'' excludes both
            // empty strings and NULLs.
            string sql = "select Top 1 1 " + " From " + ReportBasic.cacheKey + " " + " where ReportCode>''";
            return HasRow(sql);
        }

        public int GetReportId()
        {
           // The next ID is one past the largest existing ID; isnull(...,0) makes an empty table
           // yield 1.
           return int.Parse(GetData("select isnull(MAX(id),0)+1 from TUFO_ReportBasic")[0][0].ToString());
        }
    }
}
