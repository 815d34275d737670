/*
 * Manages report templates whose rows are spread over several related tables (basic, model,
 * format, formulas, fill-formula keywords and formula checks). It deletes, creates, copies,
 * restores from system copies, updates, resizes and bulk-imports these templates for an industry
 * type. Most write paths build SQL text and run it on the inherited Command session inside a
 * transaction. They then register or remove the template's menu entry, buttons, rights and
 * "FiReport" workbench row, and refresh the per-table caches only when the database count is
 * positive. ImportReportTemplate is serialized by a static lock and calls ToImportTemplate once
 * for each system template it selects. ExportNewTUFO reads stored binary formats and passes them
 * to a template service for conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using Ufida.T.TUFO.FormReport.DTO;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.IndustryType.DTO;
using Ufida.T.EAP.Portal.DTO.WorkPlanForm;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// Command, Del, Create, Execute and GetDataToDictionary are inherited from
    /// ReportBusinessEntity. Each public method gets its own result count and does not depend on an
    /// earlier call, except that ImportReportTemplate relies on ToImportTemplate and DelTemplate.
    /// </summary>
    public class ReportTemplateEntity : ReportBusinessEntity
    {
        #region old

        private const string SYSTemplateId = "1";

        /// <summary>
        /// templateIds is a semicolon-separated list of template ids. Once the service call
        /// returns, the method returns true, whatever the service did with the templates.
        /// </summary>
        public bool ExportNewTUFO(string templateIds)
        {
            StringBuilder sbSql = new StringBuilder();
            string strSql = string.Empty;
            // An empty string returns false before any lookup. A string such as ";" passes this
            // check, splits into no ids, and so sends an empty dictionary to the service.
            if (templateIds.Length < 1)
            { return false; }

            // Loads the stored format rows for the listed ids, then turns each one's binary
            // TemplateData into an object keyed by template id.
            List<ReportTemplateFormatDTO> formatDTOS = TemplateFormatDTO(templateIds);
            Dictionary<string, Cell2000Net> cell2000 = SaveFormat(formatDTOS);
            // The conversion service is resolved from the service factory on each call and
            // receives the whole id-to-object map in one call.
            var service = ServiceFactory.getService<Ufida.T.SR.SmartReport.Interface.ITemplateService>();
            service.OldTemplateToNewTemplate(cell2000);
            return true;
        }

        /// <summary>
        /// Splitting drops empty entries. For example, "12;;15;" becomes the list ["12", "15"]
        /// before the format rows are queried.
        /// </summary>
        private List<ReportTemplateFormatDTO> TemplateFormatDTO( string templateIds)
        {
            char[] charSeparators = new char[] { ';' };
            List<string> templateIdList = templateIds.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries).ToList();
            ReportTemplateFormat format = new ReportTemplateFormat();
            List<ReportTemplateFormatDTO> formatDTOS = format.GetReportTemplateFormatByID(templateIdList);
            return formatDTOS;
        }

        /// <summary>
        /// Builds a map from TemplateID to the converted format. When an id appears more than once,
        /// the first row's conversion is kept.
        /// </summary>
        private Dictionary<string,Cell2000Net> SaveFormat(List<ReportTemplateFormatDTO> formatDTOS)
        {
            Dictionary<string, Cell2000Net> fieldMap = new Dictionary<string, Cell2000Net>();
            foreach (ReportTemplateFormatDTO item in formatDTOS)
            {
                // The conversion runs before the duplicate check, so a repeated id still costs a
                // service call whose result is then discarded.
                var cell2000 = ConvertOldTemplateToObject(item.TemplateData);
                if (!fieldMap.ContainsKey(item.TemplateID))
                {
                    fieldMap.Add(item.TemplateID, cell2000);
                }
            }
            return fieldMap;
        }


        /// <summary>
        /// Writes data to a file under the server's logs\TUFO folder and returns the full path, or
        /// string.Empty when any step throws.
        /// </summary>
        private string SaveOldTUFOTemplate(string filename, byte[] infomation)
        {
            try
            {
                #region 创建模板文件
                string path =GetType().Assembly.Location;
                // The install root is the part of the assembly path before "\Appserver\", matched
                // case-insensitively. For example, "C:\Srv\Appserver\bin\x.dll" gives "C:\Srv", so
                // the target folder is "C:\Srv\Appserver\logs\TUFO\". With no such segment, end is
                // -1, Substring throws, and the catch returns an empty path.
                int end = path.IndexOf("\\Appserver\\", StringComparison.OrdinalIgnoreCase);
                path = path.Substring(0, end);
                string logPath =  path + "\\Appserver\\logs\\TUFO\\";
                path = path + "\\Appserver\\logs\\TUFO\\" + filename;

                // A missing folder is created. When the folder already exists, any file with the
                // same name is deleted before it is rewritten.
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }
                else
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                StreamWriter mydatafolder = File.CreateText(path);
                mydatafolder.WriteLine(infomation);
                mydatafolder.Close();
                return path;
                #endregion
            }
            catch (Exception)
            {
            }
            // Reached only when a step above threw. Callers get an empty path instead of an
            // exception.
            return string.Empty;
        }


        /// <summary>
        /// 将报表的旧的二进制数据转换成对象
        /// </summary>
        /// <param name="b">byte[]数组(数据库类型为image)</param>
        /// <returns>Cell2000Net对象</returns>
        private Cell2000Net ConvertOldTemplateToObject(byte[] b)
        {
            // The binary-to-object conversion is delegated to a print service that is resolved
            // anew on every call.
            var service = ServiceFactory.getService<Ufida.T.EAP.Print.Interface.IBillOneService>();
            return service.CellFileBinaryToObject(b);
        }

        #endregion

        #region  原来的业务类

        /// <summary>
        /// 删除这些类型的模板,不需要考虑该模板是否是系统模板，这个方法是系统内部使用的，如建账时删除
        /// 为页面删除类型提供服务的时候，需要判断这个模板是否是系统模板，因为系统模板不能被删除，但用户模板可以被删除
        /// 当那些系统内部用的删除操作失败时，不会让整个操作回滚
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public bool DelTemplate(object templateID)
        {
            // Uses the non-throwing mode, so an exception from a pre-delete check becomes a false
            // result instead of propagating.
            return DelTemplate(templateID, false);
        }

        /// <summary>
        /// 删除这些类型的模板,不需要考虑该模板是否是系统模板，这个方法是系统内部使用的，如建账时删除
        /// 为页面删除类型提供服务的时候，需要判断这个模板是否是系统模板，因为系统模板不能被删除，但用户模板可以被删除
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public bool DelTemplate(object templateID, bool canThrowException)
        {
            StringBuilder sbSql = new StringBuilder();
            string strSql = string.Empty;
            // result starts at -1. If the checks refuse, or Del itself throws, it stays negative
            // and the method returns false.
            int result = -1;
            bool canDelete = false;
            // With canThrowException true, any exception from OnDelTemplate, including the
            // "FPTool0050" BusinessException, propagates to the caller unchanged.
            if (canThrowException)
            {
                //仍然可以抛出异常
                canDelete = this.OnDelTemplate(templateID);
            }
            else
            { //不抛出异常
                try
                {
                    canDelete = this.OnDelTemplate(templateID);
                }
                catch (Exception ex)
                {
                    if (ex is Ufida.T.EAP.ErrorInfo.BusinessException && ((Ufida.T.EAP.ErrorInfo.BusinessException)ex).ErrorCode == "FPTool0050")
                    {
                        canDelete = true;
                    }
                    else
                    {
                        // Any other exception, including a BusinessException with another code,
                        // leaves canDelete false. The database is then not touched and false is
                        // returned.
                        canDelete = false;
                    }
                }
            }
            // canDelete is true when every pre-delete check passed, or when the check threw the
            // BusinessException with code "FPTool0050" in the non-throwing mode, which is treated
            // as deletable.
            if (canDelete)
            {
                // The basic row is read before the batch removes it. Its menu code is needed
                // afterwards for the menu, button and workbench cleanup.
                ReportTemplateBasicDTO basicDTO =
                    (new ReportTemplateBasic()).GetTemplateBasicByTemplateID(templateID);

                // One SQL text deletes the formula checks, fill-formula keyword rows, format,
                // model and formula rows, with the basic row last. The pieces are joined with
                // semicolons so they run as a single batch.
                sbSql.Append(ReportFormulaCheck.SqlStringHelper(templateID, BEOperateType.Delete));
                sbSql.Append(";");
                // Only keyword rows of type FillFormulaKey are removed. Other keyword types stored
                // for the same template id stay in place.
                sbSql.Append(ReportKeyWordsData.SqlStringHelper(templateID, ReportKeyWordsDataTypeDTO.FillFormulaKey, BEOperateType.Delete));
                sbSql.Append(";");
                sbSql.Append(ReportTemplateFormat.SqlStringHelper(templateID, BEOperateType.Delete));
                sbSql.Append(";");
                sbSql.Append(ReportTemplateModel.SqlStringHelper(templateID, BEOperateType.Delete));
                sbSql.Append(";");
                sbSql.Append(ReportTemplateFormulas.SqlStringHelper(templateID, BEOperateType.Delete));
                sbSql.Append(";");
                sbSql.Append(ReportTemplateBasic.SqlStringHelper(templateID, BEOperateType.Delete));
                sbSql.Append(";");

                // Del runs the whole batch, and result holds whatever count it reports for that
                // batch as a whole.
                strSql = sbSql.ToString();
                try
                {
                    // The batch has no transaction of its own here; if a later step throws, the
                    // rows already deleted stay deleted and result keeps the batch's count.
                    result = Del(strSql);
                    // Search settings are stored under the code "TUFO_" plus the template id, so
                    // id 57 maps to "TUFO_57". CopyTemplate and ImportReportTemplate use the same
                    // key format.
                    ISearchService searchService = ServiceFactory.getService<ISearchService>();
                    SearchInfo searchInfo = searchService .GetSearchInfoByCode(string.Format("TUFO_{0}", templateID.ToString()));
                    if (searchInfo != null)
                    {
                        // DeleteAllSearchInfo is called only when a search record exists for that
                        // code.
                        DeleteAllSearchInfo(searchInfo.ID.ToString());
                    }
                    // Menu entries, buttons and rights are removed using the basic DTO read before
                    // the delete, so they match the menu code the template had.
                    FormReportAuth auth = new FormReportAuth();
                    auth.DeleteMenuCode(basicDTO);
                    auth.DelButtonAndAuth(basicDTO);
                    IWorkPlanForm form = ServiceFactory.getService<IWorkPlanForm>();
                    // Builds the one-row parameter table the workbench service expects: MustSelect
                    // false, Visible true, IsSystem false, with the current menu code number as
                    // the order index.
                    DataTable params1 = this.CreateTable(basicDTO.MenuCode, ReportTemplateBasic.GetMenuCodeNumber(), false, true, false);
                    form.DeleteWorkPlatFormTable("FiReport", params1, ListType.Word);


                }
                catch
                {
                    // A failing search, menu or workbench cleanup leaves the delete's result, so
                    // the caches of the deleted rows are cleared below.
                }
                // The three caches are cleared only when the batch reported affected rows. Format
                // and model use table-named keys, and basic uses ReportTemplateBasic.cacheKey,
                // each with the template id as the entry.
                if (result > 0)
                {
                    ReportTemplateFormat reportTemplateFormat = new ReportTemplateFormat();
                    reportTemplateFormat.RemoveCache("TUFO_ReportTemplateFormat", templateID.ToString());
                    ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
                    reportTemplateModel.RemoveCache("TUFO_ReportTemplateModel", templateID.ToString());
                    ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
                    reportTemplateBasic.RemoveCache(ReportTemplateBasic.cacheKey, templateID.ToString());
                }
            }
            // A result of -1 (not deletable, or Del threw) or 0 (no rows) gives false. Any
            // positive count gives true, even if the later cleanup failed.
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void DeleteAllSearchInfo(string searchId)
        {
            // A null or empty id returns without resolving the tool service, so no search rows are
            // deleted.
            if (string.IsNullOrEmpty(searchId))
            {
                return;
            }
            // Dependent rows go first: item groups, plan items, plan info, item control info and
            // items. The search record itself is deleted last.
            ISearchToolService toolService = ServiceFactory.getService<ISearchToolService>();
            toolService.ItemGroupInfoDeleteBySearchID(searchId);
            toolService.SearchPlanitemDeleteBySearchId(searchId);
            toolService.SearchPlanInfoDeleteBySearchID(searchId);
            toolService.SearchItemCtrlInfodeleteBySearchID(searchId);
            toolService.SearchItemDeleteBySearchID(searchId);
            toolService.SearchDeleteByID(searchId);
        }


        /// <summary>
        /// 依次检查基本表、格式表、模型表能否删除
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public bool OnDelTemplate(object templateID)
        {

            //删除基本表
            ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
            // The checks run in order and stop at the first refusal, so the format and model
            // checks run only if the basic check passed. Their exceptions are not caught here.
            if (!reportTemplateBasic.onDelete(templateID))
            {
                return false;
            }

            //删除格式表
            ReportTemplateFormat reportTemplateFormat = new ReportTemplateFormat();
            if (!reportTemplateFormat.onDelete(templateID))
            {
                return false;
            }

            //删除模型表
            ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
            if (!reportTemplateModel.onDelete(templateID))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 创建模板，包括基本表、模型表和格式表（事务控制）
        /// </summary>
        /// <returns>创建成功返回true，创建失败返回false</returns>
        public bool CreateTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO, List<ReportTemplateModelDTO> modelList, ReportTemplateFormatDTO reportTemplateFormatDTO)
        {
            StringBuilder sbSql = new StringBuilder();
            ReportTemplateModel model = new ReportTemplateModel();
            string strSql = string.Empty;
            // result stays 0 when OnCreateTemplate refuses. The transaction is then never started
            // and the method returns false.
            int result = 0;
            // The same Command session is used for the whole transaction and is closed in the
            // finally block on every path through the try.
            DBSession dbs = Command;
            //先创建基本表（事务）
            if (this.OnCreateTemplate(reportTemplateBasicDTO))
            {
                try
                {
                    // The system template with id "1" supplies the format data and the per-sheet
                    // styles that every newly created template receives. Both are read before the
                    // transaction begins.
                    ReportTemplateFormatDTO tempFormatDTO = this.CreateFormatDTO("1");
                    List<ReportTemplateModelDTO> modelListTemp = this.CreateModelDTO("1");

                    dbs.beginTransaction();
                    // Every new template is placed under the same top-level parent menu code from
                    // FormReportAuth.
                    reportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                    // The menu code prefix depends on the report type: "GLFIR" for a system type,
                    // "GLFIR0" otherwise. If the generator returns "15", the code becomes
                    // "GLFIR15" or "GLFIR015".
                    if (this.IsSystemTemplate(reportTemplateBasicDTO.TypeID))
                    {
                        reportTemplateBasicDTO.MenuCode = "GLFIR" + (new ReportTemplateBasic()).CreateReportTemplateMenuCode();
                    }
                    else
                    {
                        reportTemplateBasicDTO.MenuCode = "GLFIR0" + (new ReportTemplateBasic()).CreateReportTemplateMenuCode();
                    }
                    strSql = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, reportTemplateBasicDTO);
                    result = dbs.executeNonQuery(strSql);
                    // An insert that affects no row returns false here. Only the finally block
                    // runs, closing the session, and no caches are updated.
                    if (result < 1)
                    {
                        return
                            false;
                    }

                    //创建模型表
                    foreach (ReportTemplateModelDTO reportTemplateModelDTO in modelList)
                    {
                        // Each incoming model row is bound to the new template id before its
                        // insert is built, because the caller's rows may not carry that id yet.
                        reportTemplateModelDTO.TemplateID = reportTemplateBasicDTO.TemplateID;
                        // A sheet whose number matches a sheet of template "1" takes that sheet's
                        // style. If several match, the last match wins. A sheet with no match
                        // keeps the style it came with.
                        foreach (ReportTemplateModelDTO templateModelDTO1 in modelListTemp)
                        {
                            if (reportTemplateModelDTO.Sheet == templateModelDTO1.Sheet)
                            {
                                reportTemplateModelDTO.TemplateStyle = templateModelDTO1.TemplateStyle;
                            }
                        }
                        sbSql = new StringBuilder();
                        // The insert is wrapped in an existence check on TemplateID and Sheet. A
                        // sheet that already exists hits "Else return", which ends that batch
                        // without inserting.
                        sbSql.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateModel Where TemplateID= N'" + EscapeSql(reportTemplateModelDTO.TemplateID) + "' And Sheet=" + reportTemplateModelDTO.Sheet.ToString() + ")\r\n  Begin \r\n");
                        sbSql.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, reportTemplateModelDTO)).Append("\r\n");
                        sbSql.Append("End \r\n Else \r\n return \r\n");
                        strSql = sbSql.ToString();
                        // The parameter array carries the column values that the generated insert
                        // text refers to.
                        SqlParameter[] sqlParams = model.CreateSqlParameter(reportTemplateModelDTO);
                        // Counts add up. For example, a basic insert of 1 plus two new sheets of 1
                        // each gives 3 before the format step.
                        result += dbs.executeNonQuery(strSql, sqlParams);
                    }

                    //创建格式表
                    reportTemplateFormatDTO.TemplateData = tempFormatDTO.TemplateData;
                    reportTemplateFormatDTO.TemplateID = reportTemplateBasicDTO.TemplateID;
                    var sql1 = ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO);
                    SqlParameter[] sqlParams1 = (new ReportTemplateFormat()).CreateSqlParameter(reportTemplateFormatDTO);

                    // The format insert runs only when earlier steps counted rows. Its own count
                    // then overwrites result, so the final true or false depends on the format
                    // insert alone.
                    if (result > 0)
                    {
                        result = dbs.executeNonQuery(sql1, sqlParams1);
                    }
                   
                    // Menu, button, rights and workbench registration happen before commit. An
                    // exception from any of them reaches the catch below, which rolls the template
                    // rows back.
                    FormReportAuth auth = new FormReportAuth();
                    auth.AddMenuCode(reportTemplateBasicDTO);
                    auth.AddButtonAndAuth(reportTemplateBasicDTO);


                    IWorkPlanForm form = ServiceFactory.getService<IWorkPlanForm>();
                    DataTable params2 = this.CreateTable(reportTemplateBasicDTO.MenuCode, ReportTemplateBasic.GetMenuCodeNumber(), false, true, false);
                    form.SaveDefaultWorkPlatFormTable("FiReport", params2, ListType.Word);

                    // Parameters are cleared after commit so that values bound for these commands
                    // do not carry over to the next command on the shared session.
                    dbs.commit();
                    dbs.Command.Parameters.Clear();
                }
                catch (Exception ex)
                {
                    // Any exception rolls back and logs the stack and the last SQL text built.
                    // result is then zeroed so that no cache is touched and false is returned.
                    dbs.rollback();
                    dbs.Command.Parameters.Clear();
                    ReportBusinessEntity.WiteLog(ex.StackTrace);
                    ReportBusinessEntity.WiteLog(strSql + " Execute: " + ex.Message + "\r\nAt ReportTemplateEntity.CreateTemplate");
                    result = 0;
                }
                finally
                {
                    dbs.close();
                }
            }
            // Caches are refreshed only after a committed, positive result: basic, all model
            // sheets for the new id, and format.
            if (result > 0)
            {
                ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
                reportTemplateBasic.UpdateCache(reportTemplateBasicDTO);
                ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
                reportTemplateModel.UpdateCache(modelList, reportTemplateBasicDTO.TemplateID);
                ReportTemplateFormat reportTemplateFormat = new ReportTemplateFormat();
                reportTemplateFormat.UpdateCache(reportTemplateFormatDTO);
            }
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 创建基本表前的检查
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool OnCreateTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO)
        {
            //创建基本表
            ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
            // Delegates the whole pre-create check to the basic table's onCreate, and returns its
            // answer as a bool.
            if (!reportTemplateBasic.onCreate(reportTemplateBasicDTO))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 复制新模板，包括基本表、格式表、 模型表。
        /// </summary>
        /// <param name="newReportTemplateBasicDTO"></param>
        /// <param name="oldTemplateID"></param>
        /// <returns></returns>
        public bool CopyTemplate(ReportTemplateBasicDTO newReportTemplateBasicDTO, object oldTemplateID)
        {
            // A null DTO returns false before any session is opened.
            if (newReportTemplateBasicDTO == null)
            {
                return false;
            }
            string templateNewID = newReportTemplateBasicDTO.TemplateID;
            // A copy is always a user template. It gets the "GLFIR0" menu prefix whatever type the
            // source template had.
            newReportTemplateBasicDTO.IsSysTemplate = false;
            StringBuilder sbSql = new StringBuilder();
            int result = 0;
            try
            {
                DBSession dbs = Command;
                dbs.beginTransaction();
                ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
                newReportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                // The basic row insert starts the batch. The following INSERT ... SELECT
                // statements copy child rows from the old id to the new id as string literals.
                newReportTemplateBasicDTO.MenuCode = "GLFIR0" + reportTemplateBasic.CreateReportTemplateMenuCode();
                string strSql = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, newReportTemplateBasicDTO);
                sbSql.Append(strSql).Append(";");

                // All formula rows of the old template are copied with the new id in place of the
                // old one. Sheet numbers and sheet names are kept.
                strSql = "Insert into TUFO_ReportTemplateFormulas(FormulaText,TemplateID,Sheet,SheetName) " +
                    "Select FormulaText,'" + EscapeSql(templateNewID) + "',Sheet,SheetName From TUFO_ReportTemplateFormulas Where TemplateID=N'" + EscapeSql(oldTemplateID.ToString()) + "'";
                sbSql.Append(strSql).Append(";");

                strSql = "Insert into TUFO_ReportTemplateModel(Cols,Rows,Sheet,SheetName,TemplateID,TemplateStyle) " +
                    "Select Cols,Rows,Sheet,SheetName,'" + EscapeSql(templateNewID) + "',TemplateStyle From TUFO_ReportTemplateModel Where TemplateID=N'" + EscapeSql(oldTemplateID.ToString()) + "'";
                sbSql.Append(strSql).Append(";");

                // The format row is copied with both TemplateID and UpdateID set to the new id.
                strSql = "Insert into TUFO_ReportTemplateFormat(TemplateData,TemplateID,UpdateID) " +
                    "Select TemplateData,'" + EscapeSql(templateNewID) + "','" + EscapeSql(templateNewID) + "' From TUFO_ReportTemplateFormat Where TemplateID=N'" + EscapeSql(oldTemplateID.ToString()) + "'";
                sbSql.Append(strSql).Append(";");
                /*此处使用整体拷贝，不能一条一条复制，因为有绑定关联数据，会有问题*/
                strSql = "Insert into TUFO_ReportKeyWordsData(ReportID,KeyDataType,KeyName,KeyValue,SortId) " +
                    "Select '" + EscapeSql(templateNewID) + "',KeyDataType,KeyName,KeyValue,SortId From TUFO_ReportKeyWordsData " +
                    "Where ReportID=N'" + EscapeSql(oldTemplateID.ToString()) + "' And KeyDataType=" + ((int)ReportKeyWordsDataTypeDTO.FillFormulaKey).ToString();
                // No semicolon follows this statement. The formula-check insert that comes next
                // starts with a space, which T-SQL accepts as a statement boundary.
                sbSql.Append(strSql);

                // Search settings are copied by code before the SQL batch runs. For example, old
                // id 12 and new id 31 copy "TUFO_12" to "TUFO_31".
                string sourceSearch = string.Format("TUFO_{0}", oldTemplateID);
                string destSearch = string.Format("TUFO_{0}", templateNewID);
                SearchHelper helper = new SearchHelper();
                helper.CopySearchInfo(sourceSearch, destSearch);
                // Formula checks are copied with their formulas, names, types and error
                // descriptions under the new template id.
                strSql = " Insert Into TUFO_ReportFormulaCheck(TemplateID,Formulas,CheckName,CheckType,ErrDescript) " +
                    " Select '" + EscapeSql(templateNewID) + "',Formulas,CheckName,CheckType,ErrDescript From TUFO_ReportFormulaCheck Where TemplateID=N'" + (oldTemplateID != null ? EscapeSql(oldTemplateID.ToString()) : null) + "'";
                sbSql.Append(strSql);

                strSql = sbSql.ToString();
                // The whole batch runs through Create, and result holds the count it reports.
                result = Create(strSql);
                FormReportAuth auth = new FormReportAuth();
                auth.AddMenuCode(newReportTemplateBasicDTO);
                auth.AddButtonAndAuth(newReportTemplateBasicDTO);

                IWorkPlanForm form = ServiceFactory.getService<IWorkPlanForm>();
                DataTable dataTable = this.CreateTable(newReportTemplateBasicDTO.MenuCode, ReportTemplateBasic.GetMenuCodeNumber(), false, true, false);
                form.SaveDefaultWorkPlatFormTable("FiReport", dataTable, ListType.Word);

                dbs.commit();
                //清空参数内容
                dbs.Command.Parameters.Clear();
                // When Create reports no rows, the commit still happens but no cache is updated,
                // and the method returns false.
                if (result > 0)
                {
                    //此处缓存只有基本表
                    ReportTemplateBasic reportTemplateBasicCache = new ReportTemplateBasic();
                    reportTemplateBasicCache.UpdateCache(newReportTemplateBasicDTO);
                }
            }
            catch
            {
                // Any failure, from the SQL batch or from the search, menu or workbench services,
                // surfaces as a PlatformException with code "FP0082". The original exception is
                // not passed on.
                throw new Ufida.T.EAP.ErrorInfo.PlatformException("FP0082");
            }
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 还原选择的报表
        /// </summary>
        /// <param name="templateIds"></param>
        /// <returns></returns>
        public bool RestoreTemplate(string templateIds)
        {
            StringBuilder sbSql = new StringBuilder();
            string strSql = string.Empty;
            // An empty string returns false with nothing executed.
            if (templateIds.Length < 1)
            { return false; }
            int result = 0;
            // The split keeps empty entries. For example, "5;" yields a trailing empty id whose
            // statements match no rows.
            string[] newTemplateIds = templateIds.Split(';');
            string sql = string.Empty;
            string strWhere = string.Empty;
            try
            {
                // sbSql is not reset inside the loop, so each Execute runs the statements of every
                // id processed so far. For "5;7", the second call runs template 5's and template
                // 7's statements. result keeps the last call's count.
                for (int i = 0; i < newTemplateIds.Length; i++)
                {
                    // The id is escaped once and reused in every statement of this iteration.
                    string templateId = EscapeSql(newTemplateIds[i]);
                    // The shared WHERE tail joins each user table to its system copy by TemplateID
                    // and limits both to one template; the model and formula rows match by Sheet too.
                    strWhere = "=t2.TemplateID and t2.TemplateID='" + templateId + "'";

                    // The user format takes the system copy's TemplateData, and its
                    // TemplateBilloneData is reset to null.
                    strSql = "Update TUFO_ReportTemplateFormat "
                        + "  Set  TUFO_ReportTemplateFormat.TemplateData=t2.TemplateData,TUFO_ReportTemplateFormat.TemplateBilloneData=null"
                        + " From TUFO_SYSReportTemplateFormat t2"
                        + "  where TUFO_ReportTemplateFormat.TemplateID" + strWhere;
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");

                    // Style, columns, rows and sheet come from the system model row with the same
                    // template id and sheet number. Sheets without a system counterpart are left
                    // unchanged.
                    strSql = " Update TUFO_ReportTemplateModel "
                        + "Set TUFO_ReportTemplateModel.TemplateStyle=T2.TemplateStyle,TUFO_ReportTemplateModel.Cols=T2.Cols,TUFO_ReportTemplateModel.Rows=T2.Rows,TUFO_ReportTemplateModel.Sheet=T2.Sheet "
                        + "  From TUFO_SYSReportTemplateModel T2"
                        + "  where TUFO_ReportTemplateModel.TemplateID" + strWhere + " and TUFO_ReportTemplateModel.Sheet=T2.Sheet";
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");

                    strSql = " Update TUFO_ReportTemplateFormulas "
                        + "Set TUFO_ReportTemplateFormulas.FormulaText=T2.FormulaText,TUFO_ReportTemplateFormulas.Sheet=T2.Sheet "
                        + "  From TUFO_SYSReportTemplateFormulas T2"
                        + "  where TUFO_ReportTemplateFormulas.TemplateID" + strWhere + " and TUFO_ReportTemplateFormulas.Sheet=T2.Sheet";
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");
                    /*此处使用整体拷贝，不能一条一条复制，因为有绑定关联数据，会有问题*/
                    strSql = " Delete From TUFO_ReportKeyWordsData " +
                        "Where ReportID=N'" + templateId + "' And KeyDataType=" + ((int)ReportKeyWordsDataTypeDTO.FillFormulaKey).ToString();
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");
                    // As the delete above, this insert takes only the system template's fill-formula keys.
                    strSql = " Insert Into TUFO_ReportKeyWordsData(ReportID,KeyDataType,KeyName,KeyValue,SortId) " +
                        " Select '" + templateId + "',KeyDataType,KeyName,KeyValue,SortId From TUFO_SYSReportKeyWordsData Where id =N'" + templateId + "' And KeyDataType=" + ((int)ReportKeyWordsDataTypeDTO.FillFormulaKey).ToString();
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");

                    // Updater is emptied, UpdateDate is set to DateTime.MaxValue formatted with
                    // the current culture, and InSubSys is set to 1. These Updater and UpdateDate
                    // values match what ImportReportTemplate gives newly imported templates.
                    strSql = "Update TUFO_ReportTemplateBasic "
                        + " "
                        + "  Set  TUFO_ReportTemplateBasic.Updater='',UpdateDate='" + DateTime.MaxValue.ToString() + "',InSubSys=1 "
                        + "  Where TemplateID=N'" + templateId + "'";
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");

                    // Formula checks are deleted and not copied back, so a restored template has
                    // none.
                    strSql = " Delete From TUFO_ReportFormulaCheck  Where TemplateID=N'" + templateId + "'";
                    sbSql.Append(strSql);
                    sbSql.Append(";\r\n");

                    sql = sbSql.ToString();
                    // Execute runs the accumulated batch text for all ids processed so far.
                    result = Execute(sql);
                }
            }
            catch (Exception ex)
            {
                // Any failure logs the message and the batch text and returns false. Statements
                // already executed by earlier iterations are not undone here.
                result = 0;
                ReportBusinessEntity.WiteLog(ex.Message + "\r\n" + sql);
                return false;
            }
            // The whole model cache is refreshed after the loop once every Execute has returned,
            // regardless of the result count.
            ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
            reportTemplateModel.RefreshCache();

            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 更新模板，包括基本表、公式表、模型表和格式表（事务控制）
        /// </summary>
        /// <returns>更新成功返回true，更新失败返回false</returns>
        public bool UpdateTemplate(ReportTemplateBasicDTO basicDTO, ReportTemplateFormatDTO reportTemplateFormatDTO, List<ReportTemplateFormulasDTO> formulasList, List<ReportTemplateModelDTO> modelList)
        {
            string strSql = string.Empty;

            int result = 0;
            // One Command session carries every statement below and is closed in finally,
            // including on the early false return.
            DBSession dbs = Command;
            try
            {
                dbs.beginTransaction();
                ReportTemplateFormulas formulas = new ReportTemplateFormulas();
                ReportTemplateModel model = new ReportTemplateModel();
                //更新基本表
                StringBuilder sbSql = new StringBuilder();
                // The basic row update starts the running count. One matched row makes result 1.
                strSql = ReportTemplateBasic.SqlStringHelper(BEOperateType.Update, basicDTO);
                result += dbs.executeNonQuery(strSql);
                //更新公式表
                foreach (ReportTemplateFormulasDTO formulasDTO in formulasList)
                {
                    sbSql = new StringBuilder();
                    // Each formula sheet is upserted: inserted when no row exists for this
                    // TemplateID and Sheet, updated otherwise.
                    sbSql.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateFormulas Where TemplateID= N'" + EscapeSql(formulasDTO.TemplateID) + "' And Sheet=" + formulasDTO.Sheet.ToString() + ")\r\n  Begin \r\n");
                    sbSql.Append(ReportTemplateFormulas.SqlStringHelper(BEOperateType.Create, formulasDTO)).Append("\r\n");
                    sbSql.Append("End \r\n Else \r\n Begin\r\n");
                    sbSql.Append(ReportTemplateFormulas.SqlStringHelper(BEOperateType.Update, formulasDTO)).Append("\r\n");
                    sbSql.Append("End \r\n");
                    strSql = sbSql.ToString();
                    // A new parameter array is built from each DTO. Both the insert branch and the
                    // update branch of the text read from it.
                    SqlParameter[] sqlParams = formulas.CreateSqlParameter(formulasDTO);
                    result += dbs.executeNonQuery(strSql, sqlParams);
                }
                //更新模型表
                foreach (ReportTemplateModelDTO modelDTO in modelList)
                {
                    sbSql = new StringBuilder();
                    // Model sheets use the same insert-or-update pattern as the formula sheets
                    // above, keyed by TemplateID and Sheet.
                    sbSql.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateModel Where TemplateID= N'" + EscapeSql(modelDTO.TemplateID) + "' And Sheet=" + modelDTO.Sheet.ToString() + ")\r\n  Begin \r\n");
                    sbSql.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, modelDTO)).Append("\r\n");
                    sbSql.Append("End \r\n Else \r\n Begin\r\n");
                    sbSql.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Update, modelDTO)).Append("\r\n");
                    sbSql.Append("End \r\n");
                    strSql = sbSql.ToString();
                    SqlParameter[] sqlParams = model.CreateSqlParameter(modelDTO);
                    result += dbs.executeNonQuery(strSql, sqlParams);
                }
                //更新格式表
                sbSql = new StringBuilder();
                // The format row is upserted by TemplateID alone, since a template has one format
                // row.
                sbSql.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateFormat Where TemplateID= N'" + EscapeSql(reportTemplateFormatDTO.TemplateID) + "')\r\n  Begin \r\n");
                sbSql.Append(ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO)).Append("\r\n");
                sbSql.Append("End \r\n Else \r\n Begin\r\n");
                sbSql.Append(ReportTemplateFormat.SqlStringHelper(BEOperateType.Update, reportTemplateFormatDTO)).Append("\r\n");
                sbSql.Append("End \r\n");
                var sql1 = sbSql.ToString();
                SqlParameter[] sqlParams1 = (new ReportTemplateFormat()).CreateSqlParameter(reportTemplateFormatDTO);
                // The format statement runs only when earlier counts are positive, and its count
                // overwrites result. For example, a basic update that matches 0 rows with empty
                // lists leaves result 0, skips the format, and takes the rollback branch below.
                if (result > 0)
                {
                    result = dbs.executeNonQuery(sql1, sqlParams1);
                }
                // After a rollback here nothing more is written or cached, and false is returned.
                if (result < 1)
                {
                    dbs.rollback();
                    dbs.Command.Parameters.Clear();
                    // The log line holds the format SQL text without an exception message, because
                    // nothing was thrown on this path.
                    ReportBusinessEntity.WiteLog(sql1 + " Execute: " + "\r\nAt ReportTemplateEntity.UpdateTemplate");
                    return false;
                }
                // The basic row is re-read by the format DTO's template id, and that row drives
                // the menu update instead of the passed basicDTO.
                ReportTemplateBasicDTO boDTO = (new ReportTemplateBasic()).GetTemplateBasicByTemplateID(reportTemplateFormatDTO.TemplateID);
                FormReportAuth auth = new FormReportAuth();
                auth.UpdateMenuCode(boDTO);
                // A null SubSysId is sent as an empty string. A null TemplateID is sent as DBNull,
                // and since "= NULL" never matches, no TUFO_ReportBasic row is updated.
                SqlParameter[] subSysParams = new SqlParameter[]
                {
                    new SqlParameter("@SubSysId", (object)basicDTO.SubSysId ?? string.Empty),
                    new SqlParameter("@TemplateId", (object)basicDTO.TemplateID ?? DBNull.Value)
                };
                // This update on TUFO_ReportBasic runs in the same transaction, but its count is
                // not added to result.
                dbs.executeNonQuery("update TUFO_ReportBasic set SubSysId=@SubSysId where TemplateId=@TemplateId", subSysParams);

                // The commit covers the basic, formula, model and format statements and the
                // TUFO_ReportBasic update, all made on this session.
                dbs.commit();
                //清空参数内容
                dbs.Command.Parameters.Clear();
                // Only the model and format caches are refreshed here. The basic cache is not
                // updated by this method.
                ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
                reportTemplateModel.UpdateCache(modelList, reportTemplateFormatDTO.TemplateID);
                ReportTemplateFormat reportTemplateFormat = new ReportTemplateFormat();
                reportTemplateFormat.UpdateCache(reportTemplateFormatDTO);
            }
            catch (Exception ex)
            {
                // Any exception rolls back, logs the last SQL text and sets result to -1, so false
                // is returned.
                dbs.rollback();
                dbs.Command.Parameters.Clear();
                ReportBusinessEntity.WiteLog(strSql + " Execute: " + ex.Message + "\r\nAt ReportTemplateEntity.UpdateTemplate");
                result = -1;
            }
            finally
            {
                dbs.close();
            }
            // A positive result here means the format statement affected rows and the commit
            // succeeded.
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// 导入报表模板
        /// </summary>
        /// <param name="dsName">数据源名称</param>
        /// <param name="IdTdto">行业类别</param>
        /// <param name="CurrentSubSys">报表归属子系统</param>
        /// <returns>true:成功</returns>
        public bool ImportReportTemplate(string dsName, IndustryTypeDTO IdTdto, ReportSubSysDTO CurrentSubSys)
        {
            // Passes the industry type's AutoID as a string, with empty tax area and tax catalog,
            // so the tax-area branch is skipped.
            return ImportReportTemplate(dsName, IdTdto.AutoID.ToString(), CurrentSubSys, string.Empty, string.Empty);
        }

        public bool ImportReportTemplate(string dsName, string idIndustryType, ReportSubSysDTO CurrentSubSys, string taxArea, string taxCatelog)
        {
            // The static lock serializes imports across all instances in the process. A second
            // caller waits until the first import commits or throws.
            lock (objlock)
            {
                bool success = false;
                // The data source name is stored in the call context under
                // "UserCtrlTranSessionDsName" before Command and the second session are obtained
                // below.
                if (!string.IsNullOrEmpty(dsName))
                {
                    //使用这个上下文
                    System.Runtime.Remoting.Messaging.CallContext.SetData("UserCtrlTranSessionDsName", dsName);
                }

                // dbs holds the import transaction. Each template's rows are written by
                // ToImportTemplate on this same Command session.
                DBSession dbs = Command;
                // A second session runs the search-item cleanup and the menu ordering update,
                // separately from dbs's transaction.
                DBSession subDbs = DBSessionFactory.getDBSession();
                string sql2 = string.Empty;
                try
                {
                    dbs.beginTransaction();
                    //判断新建账套时是否删除原有的会计报表，避免出现重复的数据
                    ReportEntity entity = new ReportEntity();
                    List<ReportTemplateBasicDTO> dtos = new List<ReportTemplateBasicDTO>();

                    // Without a tax area, report templates to delete are loaded only when
                    // ExistReport reports none. With a tax area, the SQL below hides templates
                    // mapped to other areas, sets visibility for this area by industry and catalog
                    // ("-1" matches any catalog, as does an existing TUFO_ReportBasic row), and
                    // mirrors the result into menu visibility and menu-tree isSystem.
                    if (string.IsNullOrEmpty(taxArea))
                    {
                        if (!entity.ExistReport())
                        {
                            dtos = new ReportTemplateBasic().GetTemplateBasicGLAndMC();
                        }
                    }
                    else
                    {
                        //多纳税地址直接隐藏，并关联租户表
                        dbs.executeNonQuery(string.Format(@"
                                update TUFO_ReportTemplateBasic set IsVisible=0 
	                            from TUFO_ReportTemplateBasic t 
	                            left join  v_tufo_taxAreaMap a on t.TemplateID=a.TemplateId 
	                            where a.TemplateId is not null and a.taxArea!='{0}'

                                update  TUFO_ReportTemplateBasic 
                                set IsVisible=case when a.taxArea='{0}' and a.idIndustryType='{1}'  and (a.TaxCatelog='{2}' or a.TaxCatelog='-1' or b.TemplateId is not null) then 1 else 0 end  
                                from TUFO_ReportTemplateBasic t
                                left join  v_tufo_taxAreaMap a on t.TemplateID=a.TemplateId
                                left join  [TUFO_ReportBasic] b on a.TemplateId=b.TemplateId
                                where a.TemplateId is not null  and    a.taxArea='{0}'

                                update eap_menu set  Visibility=case when b.IsVisible=1 and  b.insubsys=1 then 1 else 0 end
								from eap_menu a, TUFO_ReportTemplateBasic b where a.code=b.MenuCode

                                update  Eap_MenuTreeRelation set isSystem=case when b.IsVisible=1 then 0 else 1 end
						        from Eap_MenuTreeRelation a, TUFO_ReportTemplateBasic b,v_tufo_taxAreaMap c 
						        where a.MenuCode=b.MenuCode and b.TemplateID=c.TemplateId", EscapeSql(taxArea), EscapeSql(idIndustryType), EscapeSql(taxCatelog)));
                        // The menu cache is reset because the batch above changed eap_menu
                        // visibility directly in the database.
                        MenuService.ResetMenuCache();
                    }

                    // Templates flagged as system whose system copy belongs to another industry
                    // type become user templates. A template with no system copy has a NULL
                    // industry type, so the != test is not true and it is left as is.
                    dbs.executeNonQuery(string.Format(@"update TUFO_ReportTemplateBasic set isSysTemplate=0 
                                    from TUFO_ReportTemplateBasic a left join TUFO_SYSReportTemplateBasic b on a.TemplateID=b.TemplateId 
                                    where a.isSysTemplate=1 and b.IDIndustryType!='{0}'", EscapeSql(idIndustryType)));
                    // A missing "tufo_importTemplate_delete" value means delete. Otherwise the
                    // stored value is cast to bool.
                    bool isDelete = System.Runtime.Remoting.Messaging.CallContext.GetData("tufo_importTemplate_delete") == null
                        || (bool)System.Runtime.Remoting.Messaging.CallContext.GetData("tufo_importTemplate_delete");

                    // dtos is non-empty only on the no-tax-area path when no reports exist. Even
                    // then, only templates created by "admin" are deleted.
                    if (dtos != null && isDelete)
                    {
                        //循环删除会计报表
                        foreach (ReportTemplateBasicDTO item in dtos)
                        {
                            //如果报表是admin创建的报表那么从数据库直接删除,否则删除报表可能会出现异常,因为基础产品可能需要引用报表
                            if (string.Compare(item.Creator, "admin", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // DelTemplate runs in non-throwing mode. A false result ends the
                                // import with false, and finally closes both sessions without a
                                // commit on dbs.
                                if (!this.DelTemplate(item.TemplateID))
                                {
                                    return false;
                                }
                            }

                        }
                    }
                    // Maps SubSysId to the ID of the report types with codes GL0002 and MC0001.
                    // This map fills each imported template's TypeID below.
                    Dictionary<string, int> dict = GetDataToDictionary<string, int>("select SubSysId,ID from TUFO_ReportType where code in ('GL0002','MC0001')", "SubSysId", "ID");
                    DataTable dt = null;
                    string purviewTemplate = string.Empty;

                    // Finds whether the view v_tufo_taxAreaMap or the table tufo_taxTemplateMap
                    // exists. The first name returned becomes the source of template ids to
                    // exclude.
                    dt = dbs.findDataTable(@"SELECT cast('v_tufo_taxAreaMap' as nvarchar(100)) FROM sys.views WHERE name='v_tufo_taxAreaMap'
                                        union 					
                                        SELECT cast('tufo_taxTemplateMap' as nvarchar(100)) FROM sys.objects WHERE name='tufo_taxTemplateMap' AND type='U'
                                        ");
                    // When neither object exists, the query returns no rows and the simpler
                    // selection without a mapping exclusion is used.
                    if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    {
                        purviewTemplate = dt.Rows[0][0].ToString( );
                        // Selects system templates of the industry type that are not yet present
                        // as user templates and not listed in the mapping object. The mapping name
                        // comes from one of the two literals above.
                        sql2 = string.Format(@" Select *,TemplateName as Name From TUFO_SYSReportTemplateBasic 
                                 where IDIndustryType=N'{0}' and    TemplateID not in (select TemplateID from TUFO_ReportTemplateBasic ) 
                                 and TemplateID not in (select TemplateId from {1})         ", EscapeSql(idIndustryType), purviewTemplate);
                    }
                    else
                    {
                        // Without a mapping object, only the industry type and the absence of an
                        // existing user template decide which system templates are imported.
                        sql2 = string.Format(@"Select *,TemplateName as Name 
                                 From TUFO_SYSReportTemplateBasic 
                                 where IDIndustryType=N'{0}' and    
                                 TemplateID not in (select TemplateID from TUFO_ReportTemplateBasic )  ", EscapeSql(idIndustryType));
                    }
                    // With a tax area, templates mapped to this area, industry type and catalog
                    // ("-1" accepts any catalog) are added back through a UNION.
                    if (!string.IsNullOrEmpty(taxArea))
                    {
                        // The UNION also removes duplicate rows between the two selections, so a
                        // template found by both branches is imported once.
                        sql2 += @" union   
                        Select *,TemplateName as Name From TUFO_SYSReportTemplateBasic where IDIndustryType=N'" + EscapeSql(idIndustryType)
                        + "' and    TemplateID not in (select TemplateID from TUFO_ReportTemplateBasic ) and TemplateID  in (select TemplateId from v_tufo_taxAreaMap where taxArea='" + EscapeSql(taxArea)
                        + "' and idIndustryType='" + EscapeSql(idIndustryType) + "' and (taxCatelog='" + EscapeSql(taxCatelog) + "' or taxCatelog='-1'))          ";
                    }
                    // Wrapping the union lets the result be ordered by ShowIndex, so templates are
                    // created in display order and receive menu codes in that order.
                    sql2 = string.Format("select * from ({0}) a order by a.ShowIndex  ", sql2);
                    //获取指定行业类别的所有系统模板
                    dt = dbs.findDataTable(sql2);
                    // A formula list for later handling. The formulas actually written come from
                    // lfDTO below.
                    List<ReportTemplateFormulasDTO> fDTOList = new List<ReportTemplateFormulasDTO>();//公式存需要额外的处理
                    ReportTemplateBasicDTO btemp = null;
                    ReportTemplateFormatDTO temp = null;

                    List<ReportTemplateModelDTO> modelListTemp = new List<ReportTemplateModelDTO>();
                    List<ReportTemplateFormulasDTO> lfDTO = new List<ReportTemplateFormulasDTO>();
                    List<ReportKeyWordsDataDTO> reportKeyWordsDataList = new List<ReportKeyWordsDataDTO>();
                    StringBuilder shareBuider = new StringBuilder();

                    // A null table skips the loop and the cache resets, but the commit and the
                    // menu ordering update still run.
                    if (dt != null)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {
                            //基本表
                            btemp = new ReportTemplateBasicDTO();
                            // Fills the basic DTO from the system row, including its TemplateID,
                            // so the imported template keeps the system template's id.
                            btemp.ToSetDataRow(dr);
                            #region 设置模板属性
                            // An empty SubSysId falls back to the current subsystem's text.
                            btemp.SubSysId = string.IsNullOrEmpty(btemp.SubSysId) ? CurrentSubSys.ToString() : btemp.SubSysId;
                            // A SubSysId missing from the map throws KeyNotFoundException. The
                            // outer catch turns that into a PlatformException.
                            btemp.TypeID = dict[btemp.SubSysId].ToString(); //从系统模板中不能找到对应的类型ID
                            // Imported templates are owned by "admin", have an empty Updater and
                            // UpdateDate set to DateTime.MaxValue, and are marked as system
                            // templates with the BILLPUB flag.
                            btemp.Creator = "admin";
                            btemp.Updater = string.Empty;

                            btemp.CreateTime = DateTime.Now;
                            btemp.UpdateDate = DateTime.MaxValue;
                            btemp.TemplateFlag = TemplateFlagDTO.BILLPUB;
                            btemp.IsSysTemplate = true;
                            #endregion
                            // Format and model rows are read from the system tables by the same
                            // template id that the new user rows will use.
                            temp = CreateFormatDTO(btemp.TemplateID);
                            //模型表
                            modelListTemp = CreateModelDTO(btemp.TemplateID);

                            lfDTO = CreateFormulasDTO(btemp.TemplateID);
                            string templateId = btemp.TemplateID;

                            // ToImportTemplate runs in its own transaction on the shared Command
                            // session and returns false when it catches an unexpected exception.
                            success = ToImportTemplate(btemp, modelListTemp, temp);
                            // Only after the basic, model and format rows were written are the
                            // formulas, keywords and search settings added for this template.
                            if (success)
                            {
                                // Formulas are re-read from the system table and bound to the new
                                // template id before being created as a list.
                                lfDTO = CreateFormulasDTO(templateId);
                                foreach (ReportTemplateFormulasDTO formulasDTO in lfDTO)
                                {
                                    formulasDTO.TemplateID = btemp.TemplateID;
                                }
                                // success becomes the formula creation result, and a false here
                                // stops the whole import below. The keyword creation result is not
                                // checked.
                                success = new ReportTemplateFormulas().Create(lfDTO);
                                // The system fill-formula keywords for this id are copied with
                                // their ID set to the template id.
                                reportKeyWordsDataList = CreateReportKeyWordsData(templateId);
                                foreach (ReportKeyWordsDataDTO item in reportKeyWordsDataList)
                                {
                                    item.ID = btemp.TemplateID;
                                }
                                new ReportKeyWordsData().CreateReportKeyValue(reportKeyWordsDataList);

                                // The search code is "TUFO_" plus the template id. For example,
                                // template 8 gives "TUFO_8".
                                string sourceSearch = string.Format("TUFO_{0}", btemp.TemplateID);
                                shareBuider.Append(shareBuider.Length > 0 ? ",'" : "'");
                                shareBuider.Append(sourceSearch);
                                shareBuider.Append("'");
                                SearchHelper helper = new SearchHelper();
                                // Every imported template starts from a copy of the search setup
                                // stored under "TUFO_pubplan".
                                helper.CopySearchInfo("TUFO_pubplan", sourceSearch);
                                // Removes plan items whose search item field is not one of the
                                // listed key fields. The placeholder {0} takes the field list, {1}
                                // the search name and {2} the template id.
                                string reomveSql = @"delete from EAP_SearchPlanItem_Ext where SearchItemId in (
                                    select id from EAP_SearchItem_Ext where FieldName not in ({0})
                                    and SearchId in (select id from EAP_SearchInfo_Ext where name='{1}' )
                                   )
                    ";
                                // For type "2" or the MC subsystem, fields named in the system
                                // keyword data for this template are kept as well. {2} is inserted
                                // without quotes.
                                if (btemp.TypeID == "2" || btemp.SubSysId == "MC")
                                {
                                    reomveSql = @"delete from EAP_SearchPlanItem_Ext where SearchItemId in (
                                    select id from EAP_SearchItem_Ext where FieldName not in ({0})
                                    and FieldName not in ( select keyname from [dbo].[TUFO_SYSReportKeyWordsData]  where id={2})
                                    and SearchId in (select id from EAP_SearchInfo_Ext where name='{1}' )
                                   )
                    ";
                                }
                                // The kept fields are KeyYear, KeyMonth, KeyDeptName, KeyProof and
                                // KeyMonthEnd, written as a quoted, comma-separated list.
                                reomveSql = string.Format(reomveSql, "'KeyYear','KeyMonth','KeyDeptName','KeyProof','KeyMonthEnd'", sourceSearch, btemp.TemplateID);
                                // The cleanup runs on the second session, not on dbs.
                                subDbs.executeNonQuery(reomveSql);
                            }
                            // A failed template rolls back dbs and throws. The outer catch rolls
                            // back again and throws a new PlatformException with the same message.
                            if (!success)
                            {
                                dbs.rollback();
                                throw new PlatformException("建账复制数据出错");
                            }
                        }

                        // Operation and function-auth caches are reset once after all templates,
                        // because every import added buttons and rights.
                        OperationService.ResetOperationCache();
                        FunctionAuthService.ResetOperationCache();
                    }

                    // The import commits before the menu ordering SQL, which runs afterwards on
                    // the second session.
                    dbs.commit();
                    // Copies ShowIndex from the template view to menus under FIR06. If the menu
                    // tree node with the given title exists, it also sets isSystem on MC tree
                    // relations and on "mc" function auth to 1 when either the MultiCompany or the
                    // TUFO account flag is "0", and to 0 otherwise.
                    subDbs.executeNonQuery(@"update eap_menu set ShowIndex=b.ShowIndex,ShowIndex2=b.ShowIndex
                                        from eap_menu a (nolock),[v_TUFO_ReportTemplateBasic] b (nolock) 
                                        where a.Code=b.MenuCode and a.SupMenuID='FIR06'
                                        declare @rootid varchar(30),@isMC varchar(10),@isTufo  varchar(10)
                                        select @rootid=cast(id as varchar(30)) from Eap_MenuTree (nolock) where title='原T-UFO'
                                        select @isMC=value from EAP_AccInformation (nolock) where name='MultiCompany'

                                        select @isTufo=value from EAP_AccInformation (nolock) where name='TUFO'
                                        if @rootid is not null
                                        begin
                                        update Eap_MenuTreeRelation  
                                        set isSystem=case when @isMC='0' or @isTufo='0' then 1 else 0 end
                                        from Eap_MenuTreeRelation a (nolock)
                                        left join TUFO_ReportTemplateBasic b (nolock) on a.MenuCode=b.MenuCode
                                        where a.TreeID in (
	                                        select id from Eap_MenuTree (nolock)  where inid like  @rootid+'[_]%'
                                        ) and b.SubSysId='MC'

                                        update [EAP_FunctionAuth]  
                                        set isSystem=case when @isMC='0' or @isTufo='0' then 1 else 0 end
                                        where menucode in (
	                                        select MenuCode from Eap_MenuTreeRelation where treeid in
	                                        (
	                                           select cast(id as varchar(30)) from Eap_MenuTree (nolock)  where inid like   @rootid+'[_]%'
	                                        )
                                        ) and name='mc'
                                        end");
                    // The menu cache is reset after menu order and visibility were changed
                    // directly in the database.
                    MenuService.ResetMenuCache();
                }
                catch
                {
                    // Any failure, including the PlatformException above, rolls back both sessions
                    // and surfaces as a PlatformException with the same fixed message. The
                    // original exception is not passed on.
                    success = false;
                    dbs.rollback();
                    subDbs.rollback();
                    throw new PlatformException("建账复制数据出错");
                }
                finally
                {
                    subDbs.close();
                    dbs.close();
                }
                // Reaching this line means every selected template was imported. Failures leave
                // through the exception above or the early false return.
                return true;
            }
        }

        /// <summary>
        /// 导入报表模板
        /// </summary>
        /// <param name="IdTdto">行业类别</param>
        /// <param name="CurrentSubSys">报表归属子系统</param>
        /// <returns>true:成功</returns>
        public bool ImportReportTemplate(IndustryTypeDTO IdTdto, ReportSubSysDTO CurrentSubSys)
        {
            // An empty data source name leaves the call context unchanged, so the sessions are
            // obtained as they would be without it.
            return this.ImportReportTemplate(string.Empty, IdTdto, CurrentSubSys);
        }

        /// <summary>
        /// 建立一张表，表结构和菜单的Table方法存储需要的参数类型相符合
        /// 注意，代码写死了，就适合存储菜单用
        /// </summary>
        /// <param name="code"></param>
        /// <param name="orderIndex"></param>
        /// <param name="mustSel"></param>
        /// <param name="visible"></param>
        /// <param name="isSystem"></param>
        /// <returns></returns>
        private DataTable CreateTable(string code, int orderIndex, bool mustSel, bool visible, bool isSystem)
        {
            // Column names and types must match what the workbench service reads, so callers only
            // vary the values of the single row.
            DataTable dtbl = new DataTable();
            DataColumn dclm1 = new DataColumn("Code", typeof(string));
            dtbl.Columns.Add(dclm1);
            DataColumn dclm2 = new DataColumn("OrderIndex", typeof(int));
            dtbl.Columns.Add(dclm2);
            DataColumn dclm3 = new DataColumn("MustSelect", typeof(bool));
            dtbl.Columns.Add(dclm3);
            DataColumn dclm4 = new DataColumn("Visible", typeof(bool));
            dtbl.Columns.Add(dclm4);
            DataColumn dclm5 = new DataColumn("IsSystem", typeof(bool));
            dtbl.Columns.Add(dclm5);

            DataRow drw = dtbl.NewRow();
            drw["Code"] = code;
            drw["OrderIndex"] = orderIndex;
            drw["MustSelect"] = mustSel;
            drw["Visible"] = visible;
            // The lowercase "isSystem" still finds the IsSystem column, because DataTable column
            // lookup falls back to a case-insensitive match.
            drw["isSystem"] = isSystem;
            dtbl.Rows.Add(drw);

            return dtbl;
        }

        /// <summary>
        /// 创建模板格式dto
        /// </summary>
        /// <returns></returns>
        private ReportTemplateFormatDTO CreateFormatDTO(string templateId)
        {
            // Reads the system format row for one template id. When there is no row, an empty DTO
            // is returned instead of null.
            DBSession dbs = Command;
            ReportTemplateFormatDTO temp = new ReportTemplateFormatDTO();
            string sqlhead = "Select * From TUFO_SYSReportTemplateFormat where TemplateId=N'" + EscapeSql(templateId) + "'";

            DataTable dataTable = dbs.findDataTable(sqlhead);
            // Only the first row is used, even if several system format rows share the id.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                temp.ToSetDataRow(dataTable.Rows[0]);
            }
            return temp;
        }

        private List<ReportTemplateModelDTO> CreateModelDTO(string templateId)
        {
            List<ReportTemplateModelDTO> listDTO = new List<ReportTemplateModelDTO>();
            // This initial instance is replaced for each row. When there are no rows, the list
            // returned is empty.
            ReportTemplateModelDTO temp = new ReportTemplateModelDTO();

            DBSession dbs = Command;

            // Reads every system model sheet for the template id, one DTO per row.
            string sqlhead = "Select * From TUFO_SYSReportTemplateModel where TemplateId=N'" + EscapeSql(templateId) + "'";

            DataTable dataTable = dbs.findDataTable(sqlhead);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    temp = new ReportTemplateModelDTO();
                    temp.ToSetDataRow(dr);
                    listDTO.Add(temp);
                }
            }
            return listDTO;
        }

        private List<ReportTemplateFormulasDTO> CreateFormulasDTO(string templateId)
        {
            List<ReportTemplateFormulasDTO> lFDTO = new List<ReportTemplateFormulasDTO>();
            DBSession dbs = Command;
            ReportTemplateFormulasDTO temp = null;
            // Reads every system formula row for the template id. When there are none, the list
            // returned is empty.
            string sqlhead = "Select * From TUFO_SYSReportTemplateFormulas where TemplateId=N'" + EscapeSql(templateId) + "'";

            DataTable dataTable = dbs.findDataTable(sqlhead);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {

                foreach (DataRow dr in dataTable.Rows)
                {
                    temp = new ReportTemplateFormulasDTO();
                    temp.ToSetDataRow(dr);
                    lFDTO.Add(temp);
                }
            }
            return lFDTO;
        }

        private List<ReportKeyWordsDataDTO> CreateReportKeyWordsData(string templateId)
        {
            List<ReportKeyWordsDataDTO> listDTO = new List<ReportKeyWordsDataDTO>();
            DBSession dbs = Command;
            ReportKeyWordsDataDTO temp = null;

            // The system keyword table keys the template by a column named id, and only
            // FillFormulaKey rows are read.
            string sqlhead = "Select * From TUFO_SYSReportKeyWordsData where  id =N'" + EscapeSql(templateId) + "' and KeyDataType=" + ((int)ReportKeyWordsDataTypeDTO.FillFormulaKey).ToString();

            DataTable dataTable = dbs.findDataTable(sqlhead);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    temp = new ReportKeyWordsDataDTO();
                    temp.ToSetDataRow(dr);
                    listDTO.Add(temp);
                }
            }
            return listDTO;
        }

        /// <summary>
        /// 创建报表名称（相同类型的名称不能相同）
        /// </summary>
        /// <param name="dtoList"></param>
        /// <param name="reportTemplateBasicDTO"></param>
        /// <param name="OlderName"></param>
        private void CreateTemplateName(List<ReportTemplateBasicDTO> dtoList, ReportTemplateBasicDTO reportTemplateBasicDTO, ref string OlderName)
        {
            // The incoming list is ignored and replaced by a fresh load of all basic templates on
            // every call, including each recursive call.
            dtoList = (new ReportTemplateBasic()).GetAllTemplateBasic();
            // A clash needs the same name (case-insensitive) and the same TypeID (lowercased).
            // Equal names under different types are allowed.
            foreach (ReportTemplateBasicDTO tempDTO in dtoList)
            {
                //先将模板名称设定位原来的名称，然后再判断系统中是否已经使用该名称
                if (string.Compare(tempDTO.Name, OlderName, StringComparison.OrdinalIgnoreCase) == 0 && tempDTO.TypeID.ToLower() == reportTemplateBasicDTO.TypeID.ToLower())
                {
                    //如果找到相同名称的，那么就改名称为（‘原有名称+底线+数字’）
                    OlderName = reportTemplateBasicDTO.Name + "_" + counter;
                    // New names always build on the DTO's original Name, not on the current
                    // candidate. For example, "Balance" with "Balance" and "Balance_1" taken gives
                    // "Balance_1", then "Balance_2", and never "Balance_1_2".
                    counter++;
                    // The recursion rescans the whole list with the new candidate, and the outer
                    // loop then keeps checking its remaining entries against it.
                    CreateTemplateName(dtoList, reportTemplateBasicDTO, ref OlderName);
                }
            }
        }

        /// <summary>
        /// The suffix counter is shared with the CreateTemplateName recursion, and ToImportTemplate
        /// resets it to 1 before each naming pass.
        /// </summary>
        private int counter = 1;

        /// <summary>
        /// 导入模板，创建基本表、模型表、格式表及菜单（事务控制）
        /// </summary>
        /// <returns>导入成功返回true，导入失败返回false</returns>
        public bool ToImportTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO, List<ReportTemplateModelDTO> modelList, ReportTemplateFormatDTO reportTemplateFormatDTO)
        {
            // The outer try catches anything escaping the inner block, such as failures from close
            // or the cache updates, logs it and returns false.
            try
            {
                StringBuilder sbSql = new StringBuilder();
                ReportTemplateModel model = new ReportTemplateModel();
                string strSql = string.Empty, oldName = string.Empty;
                int result = 0;
                DBSession dbs = Command;
                try
                {
                    dbs.beginTransaction();
                #region 模板名称是唯一的
                    // The name is made unique within its type before the insert, so repeated
                    // imports of a template with the same name under the same type get a "_n"
                    // suffix.
                    oldName = reportTemplateBasicDTO.Name;
                    List<ReportTemplateBasicDTO> reportTemplateBasicDTOList = new List<ReportTemplateBasicDTO>();
                    counter = 1;
                    CreateTemplateName(reportTemplateBasicDTOList, reportTemplateBasicDTO, ref oldName);
                    reportTemplateBasicDTO.Name = oldName;
                    #endregion

                    #region 拆分先创建父节点
                    // Menu placement follows the same rules as CreateTemplate: the same parent
                    // code, and a prefix of "GLFIR" or "GLFIR0" chosen by the report type.
                    reportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                    if (this.IsSystemTemplate(reportTemplateBasicDTO.TypeID))
                    {
                        reportTemplateBasicDTO.MenuCode = "GLFIR" + (new ReportTemplateBasic()).CreateReportTemplateMenuCode();
                    }
                    else
                    {
                        reportTemplateBasicDTO.MenuCode = "GLFIR0" + (new ReportTemplateBasic()).CreateReportTemplateMenuCode();
                    }
                    #endregion
                    // A missing or empty Code takes the generated menu code, so the basic row
                    // always has a code.
                    if (reportTemplateBasicDTO.Code == null || reportTemplateBasicDTO.Code.Length < 1)
                    {
                        reportTemplateBasicDTO.Code = reportTemplateBasicDTO.MenuCode;
                    }

                    strSql = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, reportTemplateBasicDTO);
                    result = dbs.executeNonQuery(strSql);
                    // A basic insert that affects no row returns false. finally closes the
                    // session, and nothing is committed or cached.
                    if (result < 1)
                    {
                        return
                            false;
                    }

                    //创建模型表
                    foreach (ReportTemplateModelDTO reportTemplateModelDTO in modelList)
                    {
                        // Each model row is bound to the imported template's id, and every row is
                        // inserted without an existence check.
                        reportTemplateModelDTO.TemplateID = reportTemplateBasicDTO.TemplateID.ToString();
                        sbSql = new StringBuilder();
                        sbSql.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, reportTemplateModelDTO)).Append("\r\n");
                        sbSql.Append(";select @@identity;");
                        strSql = sbSql.ToString();
                        SqlParameter[] sqlParams = model.CreateSqlParameter(reportTemplateModelDTO);
                        result += dbs.executeNonQuery(strSql, sqlParams);
                    }
                    // The format insert runs only after positive counts, and its count overwrites
                    // result, so it alone decides success.
                    if (result > 0)
                    {
                        reportTemplateFormatDTO.TemplateID = reportTemplateBasicDTO.TemplateID.ToString();
                        string formatSql = ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO);
                        SqlParameter[] sqlParams = (new ReportTemplateFormat()).CreateSqlParameter(reportTemplateFormatDTO);
                        result = dbs.executeNonQuery(formatSql, sqlParams);
                    }

                    #region 创建菜单 plat
                    // Menu, buttons, rights and the workbench entry are created before the commit,
                    // so a failure in them rolls back the template rows.
                    FormReportAuth auth = new FormReportAuth();
                    auth.AddMenuCode(reportTemplateBasicDTO);
                    auth.AddButtonAndAuth(reportTemplateBasicDTO);


                    IWorkPlanForm form = ServiceFactory.getService<IWorkPlanForm>();
                    DataTable dataTable = this.CreateTable(reportTemplateBasicDTO.MenuCode, ReportTemplateBasic.GetMenuCodeNumber(), false, true, false);
                    form.SaveDefaultWorkPlatFormTable("FiReport", dataTable, ListType.Word);

                    #endregion
                    // The commit covers the basic, model and format inserts made on this session.
                    dbs.commit();
                    //清空参数内容
                    dbs.Command.Parameters.Clear();
                }
                catch (Exception ex)
                {
                    // A failure rolls back, logs the stack and the last SQL text, and zeroes
                    // result so that false is returned with no cache change.
                    dbs.rollback();
                    ReportBusinessEntity.WiteLog(ex.StackTrace);
                    dbs.Command.Parameters.Clear();
                    ReportBusinessEntity.WiteLog(strSql + " Execute: " + ex.Message + "\r\nAt ReportTemplateEntity.ToImportTemplate");
                    result = 0;
                }
                finally
                {
                    dbs.close();
                }
                // Caches are updated only after a committed, positive result: basic, the model
                // sheets for this id, and format.
                if (result > 0)
                {
                    ReportTemplateBasic reportTemplateBasic = new ReportTemplateBasic();
                    reportTemplateBasic.UpdateCache(reportTemplateBasicDTO);
                    ReportTemplateModel reportTemplateModel = new ReportTemplateModel();
                    reportTemplateModel.UpdateCache(modelList, reportTemplateBasicDTO.TemplateID);
                    ReportTemplateFormat reportTemplateFormat = new ReportTemplateFormat();
                    reportTemplateFormat.UpdateCache(reportTemplateFormatDTO);
                }
                if (result <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Logs the stack and the message, then falls through to return false instead of
                // rethrowing.
                ReportBusinessEntity.WiteLog(ex.StackTrace);
                ReportBusinessEntity.WiteLog(ex.Message);
            }
            return false;
        }


        /// <summary>
        /// 修改模板某页的行数和列数
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="cols"></param>
        /// <param name="rows"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public bool UpdateSize(string templateId, int cols, int rows, int sheet)
        {
            // result stays 0 when no row matches, and becomes -1 on an exception. Either value
            // makes the method return false.
            int result = 0;
            string strSql = string.Empty;
            DBSession dbs = Command;
            try
            {
                dbs.beginTransaction();

                // Changes rows and columns for one sheet of one template. The numbers are written
                // as integer literals and only the id is escaped.
                strSql = "Update TUFO_ReportTemplateModel Set Rows=" + rows.ToString() + ",Cols=" + cols.ToString() + " Where TemplateID=N'" + EscapeSql(templateId) + "' and Sheet=" + sheet.ToString();
                result = dbs.executeNonQuery(strSql);
                dbs.commit();
            }
            catch (Exception ex)
            {
                dbs.rollback();
                result = -1;
                // On failure the message is logged and result is set to -1.
                ReportBusinessEntity.WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                // Parameters are cleared and the session closed on every path, whether the update
                // committed or rolled back.
                dbs.Command.Parameters.Clear();
                dbs.close();
            }
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 判断模板是不是系统模板(系统级)
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public bool IsSystemTemplate(string typeID)
        {
            ReportType reportType = new ReportType();
            ReportTypeDTO reportTypeDTO = reportType.GetReportTypeByID(typeID);
            // Only an IsSystem value of exactly 1 counts as a system type. Any other value returns
            // false.
            if (reportTypeDTO.IsSystem != 1)
            {
                return false;
            }
            return true;
        }

        #endregion

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal: "it's" becomes
            // "it''s". Null stays null, and string concatenation turns it into empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Menu, operation and function-auth services are resolved once per instance, when the
        /// instance is constructed.
        /// </summary>
        private IMenuService MenuService = ServiceFactory.getService<IMenuService>();
        private IOperationService OperationService = ServiceFactory.getService<IOperationService>();
        private IFunctionAuthService FunctionAuthService = ServiceFactory.getService<IFunctionAuthService>();

        /// <summary>
        /// A static lock shared by all instances. Only ImportReportTemplate takes it.
        /// </summary>
        static object objlock = new object();
    }

}
