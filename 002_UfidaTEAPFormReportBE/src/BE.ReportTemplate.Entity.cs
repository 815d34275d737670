/*
 * Keeps report templates in step across their database tables. It deletes, creates, copies,
 * restores from the EAP_SYS copies, updates, imports at account setup and resizes templates. Each
 * write path builds SQL text for the basic, model, format, formula, keyword and formula-check
 * tables and runs it on the DBSession returned by Command. It then adds or removes the template's
 * menu code, buttons and permissions through FormReportAuth, and its "FiReport" workbench entry
 * through IWorkPlanForm. Caches are refreshed only after a success. Create and import read format,
 * model, formula and keyword rows from the EAP_SYS tables, and import renames clashing templates
 * using the shared counter field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.DTO;


namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// Command, Del, Create, Execute, HasRow and WiteLog are called here without being declared in
    /// this class, so they come from ReportBusinessEntity.
    /// </summary>
    public class ReportTemplateEntity : ReportBusinessEntity
    {
        /// <summary>
        /// Suffix number for CreateTemplateName. It lives on the instance, and only
        /// ToImportTemplate resets it to 1 before each rename, so each import numbers its clashing
        /// names from "_1" upward.
        /// </summary>
        private int counter = 1;
        /// <summary>
        /// Template id under which CreateTemplate looks up the EAP_SYS format and model rows whose
        /// TemplateData and TemplateStyle every newly created template receives.
        /// </summary>
        private const string SYSTemplateId = "00000000-0000-0000-0000-000000000000";
        private Ufida.T.EAP.Privilege.Interface.IMenuService MenuService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IMenuService>();
        private Ufida.T.EAP.Privilege.Interface.IOperationService OperationService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IOperationService>();
        private Ufida.T.EAP.Privilege.Interface.IFunctionAuthService FunctionAuthService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IFunctionAuthService>();
        public ReportTemplateEntity() { }

        #region 模板的删除后的操作
        /// <summary>
        /// 模板删除操作
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns>true:删除成功,false:删除失败</returns>
        public bool DelTemplate(Guid templateID)
        {
            // Runs the OnDelTemplate checks first. It then builds one batch of six DELETE
            // statements joined by semicolons and runs it through Del. result starts at -1, so a
            // rejected check, or a batch that affects nothing, returns false.
            StringBuilder sb = new StringBuilder();
            string move = string.Empty;
            int result = -1;
            if (OnDelTemplate(templateID))
            {
                // The basic row must be read before the batch removes it, because the menu,
                // permission and workbench removals below need its MenuCode.
                ReportTemplateBasicDTO basicDTO = new ReportTemplateBasic().GetTemplateBasicByTemplateID(templateID);

                //删除模板的时候删除单元格公式从表
                sb.Append(ReportFormulaCheck.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                sb.Append(ReportKeyWordsData.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                sb.Append(ReportTemplateFormat.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                sb.Append(ReportTemplateModel.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                sb.Append(ReportTemplateFormulas.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                // The basic row is deleted last in the batch, after every table keyed by the same
                // template id.
                sb.Append(ReportTemplateBasic.SqlStringHelper(templateID, BEOperateType.Delete));
                sb.Append(";");
                move = sb.ToString();
                try
                {
                    result = Del(move);
                    // These menu, permission and workbench removals are not inside a transaction,
                    // so when one of them throws, the table rows are already gone and result keeps
                    // the batch's count.
                    new FormReportAuth().DeleteMenuCode(basicDTO);
                    new FormReportAuth().DelButtonAndAuth(basicDTO);
                    var planForm = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Portal.Interface.IWorkPlanForm>();
                    // The one-row table is built the same way as in the create paths, so the same
                    // "FiReport" workbench entry for this MenuCode is addressed for removal.
                    int code = ReportTemplateBasic.GetMenuCodeNumber();
                    DataTable dt = CreateTable(basicDTO.MenuCode, code, false, true, false);
                    planForm.DeleteWorkPlatFormTable("FiReport", dt, Portal.DTO.WorkPlanForm.ListType.List);
                }
                catch (Exception) { /* the rows are gone either way: result keeps the batch's count */ }

                // Caches are cleared only when the delete batch affected rows.
                if (result > 0)
                {
                    // Format and model caches use their table names as keys, and the basic cache
                    // uses ReportTemplateBasic.cacheKey, all under the template id text.
                    new ReportTemplateFormat().RemoveCache("EAP_ReportTemplateFormat", templateID.ToString());
                    new ReportTemplateModel().RemoveCache("EAP_ReportTemplateModel", templateID.ToString());
                    new ReportTemplateBasic().RemoveCache(ReportTemplateBasic.cacheKey, templateID.ToString());//清空模板列表缓存
                }
            }
            return result > 0 ? true : false;

        }

        /// <summary>
        /// 模板删除操作
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns>true:删除操作,false:正常进行</returns>
        public bool OnDelTemplate(Guid templateID)
        {
            // Asks the basic, format and model objects in that order whether the delete may go
            // ahead, and stops at the first refusal. It returns true only when all three onDelete
            // hooks return true, and only then does DelTemplate touch the database.
            if (!new ReportTemplateBasic().onDelete(templateID))
            {
                return false;
            }
            if (!new ReportTemplateFormat().onDelete(templateID))
            {
                return false;
            }
            if (!new ReportTemplateModel().onDelete(templateID))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region  模板的创建【包括许可数据»导入模板】
        /// <summary>
        /// 报表模板创建操作
        /// </summary>
        /// <param name="reportTemplateBasicDTO">模板基础信息</param>
        /// <param name="modelList">模板模型信息</param>
        /// <param name="reportTemplateFormatDTO">模板资源信息</param>
        /// <returns>true:创建成功,false:创建失败</returns>
        public bool CreateTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO, List<ReportTemplateModelDTO> modelList, ReportTemplateFormatDTO reportTemplateFormatDTO)
        {
            // Inserts the basic row, then the model sheets, then the format, in one transaction.
            // Sheet styles and TemplateData are taken from the EAP_SYS rows of SYSTemplateId
            // rather than from the caller. After that it registers the menu, buttons and workbench
            // entry and commits. If OnCreateTemplate refuses, result stays 0 and false is returned
            // without any SQL being run. Caches are refreshed only after the session is closed and
            // result is positive.
            StringBuilder sb = new StringBuilder();
            ReportTemplateModel model = new ReportTemplateModel();
            string move = "";
            int result = 0;
            DBSession cmd = Command;
            if (OnCreateTemplate(reportTemplateBasicDTO))
            {
                try
                {
                    ReportTemplateFormatDTO _templateF = new ReportTemplateFormatDTO();
                    List<ReportTemplateModelDTO> _templateM = new List<ReportTemplateModelDTO>();
                    // These EAP_SYS reads run before beginTransaction. A missing format row gives
                    // an empty DTO, and missing model rows give an empty list, so no style is
                    // copied.
                    _templateF = CreateFormatDTO(SYSTemplateId);
                    _templateM = CreateModelDTO(SYSTemplateId);
                    cmd.beginTransaction();
                    reportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                    // Example with top1MenuCode "A" and a generated code "15": a system type gets
                    // "A15" and any other type gets "A015". The extra "0" keeps custom codes apart
                    // from system ones.
                    if (IsSystemTemplate(reportTemplateBasicDTO.TypeID))
                    {
                        //系统模板
                        reportTemplateBasicDTO.MenuCode = FormReportAuth.top1MenuCode + new ReportTemplateBasic().CreateReportTemplateMenuCode();
                    }
                    else
                    {
                        //自主模板
                        reportTemplateBasicDTO.MenuCode = FormReportAuth.top1MenuCode + "0" + new ReportTemplateBasic().CreateReportTemplateMenuCode();
                    }
                    move = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, reportTemplateBasicDTO);
                    result = cmd.executeNonQuery(move);
                    // If the basic insert affects no row, the method leaves the try here and the
                    // finally closes the session.
                    if (result < 1)
                    {
                        return false;
                    }
                    // Each incoming sheet takes the TemplateStyle of the EAP_SYS model with the
                    // same Sheet number. If several match, the last one wins. A sheet with no
                    // match keeps its own style.
                    foreach (ReportTemplateModelDTO dto in modelList)
                    {
                        foreach (ReportTemplateModelDTO dtoModel in _templateM)
                        {
                            if (dto.Sheet == dtoModel.Sheet)
                            {
                                dto.TemplateStyle = dtoModel.TemplateStyle;
                            }
                        }
                        sb = new StringBuilder();
                        // The guard inserts the sheet only when no row with this TemplateID and
                        // Sheet exists, and otherwise the batch simply returns. TemplateIdLiteral
                        // throws FormatException for a non-GUID id, which lands in the catch and
                        // rolls back.
                        sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateModel Where TemplateID= '" + TemplateIdLiteral(dto.TemplateID) + "' And Sheet=" + dto.Sheet + ")\r\n  Begin \r\n");
                        sb.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, dto)).Append("\r\n");
                        sb.Append("End \r\n Else \r\n return \r\n");
                        move = sb.ToString();
                        SqlParameter[] ps = model.CreateSqlParameter(dto);
                        result += Command.executeNonQuery(move, ps);
                    }
                    // Only TemplateData is replaced by the EAP_SYS copy. The other fields of the
                    // caller's format DTO are inserted as given.
                    reportTemplateFormatDTO.TemplateData = _templateF.TemplateData;
                    move = ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO);
                    SqlParameter[] SqlPara = new ReportTemplateFormat().CreateSqlParameter(reportTemplateFormatDTO);
                    // result is replaced, not added to. From here on, success depends on the
                    // format insert's own row count.
                    if (result > 0)
                    {
                        result = Command.executeNonQuery(move, SqlPara);
                    }

                    //创建功能按钮和菜单
                    new FormReportAuth().AddMenuCode(reportTemplateBasicDTO);
                    new FormReportAuth().AddButtonAndAuth(reportTemplateBasicDTO);
                    Portal.Interface.IWorkPlanForm planForm = Ufida.T.EAP.Aop.ServiceFactory.getService<Portal.Interface.IWorkPlanForm>();
                    int code = ReportTemplateBasic.GetMenuCodeNumber();
                    DataTable dt = CreateTable(reportTemplateBasicDTO.MenuCode, code, false, true, false);
                    planForm.SaveDefaultWorkPlatFormTable("FiReport", dt, Portal.DTO.WorkPlanForm.ListType.List);
                    // Commit comes after the menu, permission and workbench calls, so an exception
                    // from any of them reaches the catch and rolls back the inserts made on cmd.
                    cmd.commit();
                    cmd.Command.Parameters.Clear();
                }
                catch (Exception ex)
                {
                    // move still holds the last SQL text built, which is logged together with the
                    // exception message. result is set to 0 so no cache is refreshed.
                    cmd.rollback();
                    cmd.Command.Parameters.Clear();
                    WiteLog(move + " Execute: " + ex.Message + "\r\nAt ReportTemplateEntity.CreateTemplate");
                    result = 0;
                }
                finally
                {
                    cmd.close();
                }
            }
            if (result > 0)
            {
                new ReportTemplateBasic().UpdateCache(reportTemplateBasicDTO); //刷新缓存
                new ReportTemplateModel().UpdateCache(modelList, reportTemplateBasicDTO.TemplateID);
                new ReportTemplateFormat().UpdateCache(reportTemplateFormatDTO);
            }

            return result > 0 ? true : false;
        }

        /// <summary>
        /// 模板创建操作
        /// </summary>
        /// <param name="reportTemplateBasicDTO">报表模板传输对象</param>
        /// <returns>true:操作成功,false:操作失败</returns>
        public bool OnCreateTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO)
        {
            // Delegates the create check to ReportTemplateBasic.onCreate, and its answer decides
            // whether CreateTemplate runs at all.
            if (!new ReportTemplateBasic().onCreate(reportTemplateBasicDTO))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 模板复制后操作
        /// <summary>
        /// 模板复制操作
        /// </summary>
        /// <param name="newReportTemplateBasicDTO">报表模板传输对象</param>
        /// <param name="oldTemplateID">模板ID</param>
        /// <returns>true:复制成功,false:复制失败</returns>
        public bool CopyTemplate(ReportTemplateBasicDTO newReportTemplateBasicDTO, Guid oldTemplateID)
        {
            // A null DTO, or a TemplateID that does not parse as a GUID, returns false before any
            // database work. This keeps the new id safe to splice into the INSERT...SELECT
            // statements below as a quoted literal.
            if (newReportTemplateBasicDTO == null)
            {
                return false;
            }
            Guid parsedNewTemplateId;
            if (!Guid.TryParse(newReportTemplateBasicDTO.TemplateID, out parsedNewTemplateId))
            {
                return false;
            }
            String newTemplateID = newReportTemplateBasicDTO.TemplateID;
            StringBuilder sb = new StringBuilder();
            int result = 0;

            try
            {
                DBSession cmd = Command;
                cmd.beginTransaction();
                newReportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                // Copies always get the custom menu-code form with the extra "0", whatever the
                // source template's type.
                newReportTemplateBasicDTO.MenuCode = FormReportAuth.top1MenuCode + "0" + new ReportTemplateBasic().CreateReportTemplateMenuCode();
                string moveStr = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, newReportTemplateBasicDTO);
                sb.Append(moveStr).Append(";");

                // Each INSERT...SELECT copies the old template's rows unchanged and replaces only
                // the id column with the new template id. For the format row, UpdateID is also set
                // to the new id.
                moveStr = "Insert into EAP_ReportTemplateFormulas(FormulaText,TemplateID,Sheet,SheetName) Select FormulaText,'" + newTemplateID + "',Sheet,SheetName From EAP_ReportTemplateFormulas Where TemplateID='" + oldTemplateID.ToString() + "'";
                sb.Append(moveStr).Append(";");
                moveStr = "Insert into EAP_ReportTemplateModel(Cols,Rows,Sheet,SheetName,TemplateID,TemplateStyle) Select Cols,Rows,Sheet,SheetName,'" + newTemplateID + "',TemplateStyle From EAP_ReportTemplateModel Where TemplateID='" + oldTemplateID.ToString() + "'";
                sb.Append(moveStr).Append(";");
                moveStr = "Insert into EAP_ReportTemplateFormat(TemplateData,TemplateID,UpdateID) Select TemplateData,'" + newTemplateID + "','" + newTemplateID + "' From EAP_ReportTemplateFormat Where TemplateID='" + oldTemplateID.ToString() + "'";
                sb.Append(moveStr).Append(";");
                // Only keyword rows of the Template data type are copied. This statement is not
                // followed by a semicolon, but the next one starts with a space, so the two stay
                // separate statements in the batch.
                moveStr = "Insert into EAP_ReportKeyWordsData(ID,KeyDataType,KeyName,KeyValue,SortId) Select '" + newTemplateID + "',KeyDataType,KeyName,KeyValue,SortId From EAP_ReportKeyWordsData Where ID='" + oldTemplateID.ToString() + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
                sb.Append(moveStr);
                moveStr = " Insert Into EAP_ReportFormulaCheck(TemplateID,Formulas,CheckName,CheckType,ErrDescript)  Select '" + newTemplateID + "',Formulas,CheckName,CheckType,ErrDescript From EAP_ReportFormulaCheck Where TemplateID='" + oldTemplateID + "'";
                sb.Append(moveStr);
                moveStr = sb.ToString();
                // The basic insert and all five copies run as one batch through Create. Its
                // affected-row count decides the return value.
                result = Create(moveStr);

                //创建功能按钮和菜单
                new FormReportAuth().AddMenuCode(newReportTemplateBasicDTO);
                new FormReportAuth().AddButtonAndAuth(newReportTemplateBasicDTO);
                Portal.Interface.IWorkPlanForm planForm = Ufida.T.EAP.Aop.ServiceFactory.getService<Portal.Interface.IWorkPlanForm>();
                int code = ReportTemplateBasic.GetMenuCodeNumber();
                DataTable dt = CreateTable(newReportTemplateBasicDTO.MenuCode, code, false, true, false);
                planForm.SaveDefaultWorkPlatFormTable("FiReport", dt, Portal.DTO.WorkPlanForm.ListType.List);
                cmd.commit();
                cmd.Command.Parameters.Clear();
                // Only the basic cache is refreshed here. The copied model, format and formula
                // rows are not pushed into their caches.
                if (result > 0)
                {
                    new ReportTemplateBasic().UpdateCache(newReportTemplateBasicDTO);
                }
            }
            catch (PlatformException)
            {
                // Only PlatformException is caught, and it is replaced by a new PlatformException
                // with code "FP0082". Any other exception type propagates unchanged.
                throw new PlatformException("FP0082");
            }
            return result > 0 ? true : false;
        }
        #endregion

        #region 模板的备份操作



        /// <summary>
        /// 模板的恢复
        /// </summary>
        /// <param name="templateIds">模板编号以“;”分开</param>
        /// <returns>Ture:恢复成功,false:恢复失败</returns>
        public bool RestoreTemplate(string templateIds)
        {
            // Overwrites each listed template with its EAP_SYS original: format data, sheet styles
            // and sizes, formula text and template keywords. It also marks the basic row as not
            // updated and clears the template's formula checks. An empty string returns false.
            // Entries that are not GUIDs are skipped, so "A;B;" yields three entries and the
            // trailing empty one is ignored.
            StringBuilder sb = new StringBuilder();
            string move = "";
            if (templateIds.Length < 1)
            {
                return false;
            }
            int result = 0;
            string[] templateId = templateIds.Split(';');
            string sql = "";
            string templeteIdLike = "";
            try
            {
                // sb is not cleared between ids, so the batch run for the second id repeats the
                // first id's statements as well. result keeps only the count of the last batch
                // executed.
                for (int i = 0; i < templateId.Length; i++)
                {
                    Guid restoreId;
                    if (!Guid.TryParse(templateId[i], out restoreId))
                    {
                        continue;
                    }
                    // Each update is joined to the matching system row through TemplateID (and the
                    // model and formula rows through Sheet too), so a template that has no system
                    // original is left unchanged.
                    templeteIdLike = "=t2.TemplateID and t2.TemplateID='" + templateId[i] + "'";
                    move = "Update EAP_ReportTemplateFormat   Set  EAP_ReportTemplateFormat.TemplateData=t2.TemplateData From EAP_SYSReportTemplateFormat t2  where EAP_ReportTemplateFormat.TemplateID" + templeteIdLike;
                    sb.Append(move);
                    sb.Append(";\r\n");
                    move = " Update EAP_ReportTemplateModel Set EAP_ReportTemplateModel.TemplateStyle=T2.TemplateStyle,EAP_ReportTemplateModel.Cols=T2.Cols,EAP_ReportTemplateModel.Rows=T2.Rows,EAP_ReportTemplateModel.Sheet=T2.Sheet   From EAP_SYSReportTemplateModel T2   where EAP_ReportTemplateModel.TemplateID" + templeteIdLike + " and EAP_ReportTemplateModel.Sheet=T2.Sheet";
                    sb.Append(move);
                    sb.Append(";\r\n");
                    move = " Update EAP_ReportTemplateFormulas Set EAP_ReportTemplateFormulas.FormulaText=T2.FormulaText,EAP_ReportTemplateFormulas.Sheet=T2.Sheet   From EAP_SYSReportTemplateFormulas T2   where EAP_ReportTemplateFormulas.TemplateID" + templeteIdLike + " and EAP_ReportTemplateFormulas.Sheet=T2.Sheet";
                    sb.Append(move);
                    sb.Append(";\r\n");
                    // Keyword rows are deleted and then re-inserted from
                    // EAP_SYSReportKeyWordsData, so keywords added to the template since import
                    // are gone afterwards.
                    move = " Delete From EAP_ReportKeyWordsData Where ID='" + templateId[i] + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
                    sb.Append(move);//将恢复的模板中的关键字的缓存字段清为 空
                    sb.Append(";\r\n");
                    move = " Insert Into EAP_ReportKeyWordsData(ID,KeyDataType,KeyName,KeyValue,SortId)  Select '" + templateId[i] + "',KeyDataType,KeyName,KeyValue,SortId From EAP_SYSReportKeyWordsData Where ID='" + templateId[i] + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
                    sb.Append(move);//恢复关键字的缓存字段
                    sb.Append(";\r\n");
                    // Updater is cleared, UpdateDate is set to DateTime.MaxValue as text in the
                    // current culture's format, and InSubSys to 1. ImportReportTemplate gives
                    // freshly imported templates the same MaxValue UpdateDate.
                    move = "Update EAP_ReportTemplateBasic   Set  EAP_ReportTemplateBasic.Updater='',UpdateDate='" + DateTime.MaxValue.ToString() + "',InSubSys=1  Where TemplateID='" + templateId[i] + "'";
                    sb.Append(move);
                    sb.Append(";\r\n");
                    // Formula checks are only deleted here. Nothing restores them from an EAP_SYS
                    // table.
                    move = "Delete From EAP_ReportFormulaCheck  Where TemplateID='" + templateId[i] + "'";
                    sb.Append(move);
                    sb.Append(";\r\n");
                    sql = sb.ToString();
                    result = Execute(sql);

                }
            }
            catch (Exception x)
            {
                // Any failure returns false at once and skips the cache refresh. The log holds the
                // message and the last batch text.
                result = 0;
                WiteLog(x.Message + "\r\n" + sql);
                return false;
            }
            ReportTemplateModel re = new ReportTemplateModel();
            // The whole model cache is refreshed once after the loop. The format and basic caches
            // are not touched here.
            re.RefreshCache();
            return result > 0 ? true : false;
        }



        #endregion


        #region 模板数据导入

        /// <summary>
        /// 更新模板
        /// </summary>
        /// <param name="basicDTO">模板基础信息对象</param>
        /// <param name="reportTemplateFormatDTO">模板模型资源对象</param>
        /// <param name="formulasList">模板单元格公式集合</param>
        /// <param name="modelList">模型宽高行列集合</param>
        /// <returns>true:更新成功,false:更新失败</returns>
        public bool UpdateTemplate(ReportTemplateBasicDTO basicDTO, ReportTemplateFormatDTO reportTemplateFormatDTO, List<ReportTemplateFormulasDTO> formulasList, List<ReportTemplateModelDTO> modelList)
        {
            // In one transaction, updates the basic row, then upserts each formula and model sheet
            // by TemplateID and Sheet, and then upserts the format row by TemplateID. Row counts
            // from the basic and sheet steps gate the format step. That step's own count then
            // decides the commit. A count below 1 rolls back and logs the SQL text. Otherwise the
            // menu is updated from the reloaded basic row, the session commits, and the model and
            // format caches are refreshed.
            String move = "";
            int result = 0;
            DBSession cmd = Command;
            try
            {
                cmd.beginTransaction();
                ReportTemplateFormulas formulas = new ReportTemplateFormulas();
                ReportTemplateModel model = new ReportTemplateModel();
                StringBuilder sb = new StringBuilder();
                move = ReportTemplateBasic.SqlStringHelper(BEOperateType.Update, basicDTO);
                result += cmd.executeNonQuery(move);

                foreach (ReportTemplateFormulasDTO dto in formulasList)
                {
                    sb = new StringBuilder();
                    // If the sheet already has a formula row, the Update SQL from
                    // ReportTemplateFormulas runs. Otherwise the Create SQL runs. The same
                    // parameters from CreateSqlParameter serve both branches.
                    sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateFormulas Where TemplateID= '" + TemplateIdLiteral(dto.TemplateID) + "' And Sheet=" + dto.Sheet + ")\r\n  Begin \r\n");
                    sb.Append(ReportTemplateFormulas.SqlStringHelper(BEOperateType.Create, dto)).Append("\r\n");
                    sb.Append("End \r\n Else \r\n Begin\r\n");
                    sb.Append(ReportTemplateFormulas.SqlStringHelper(BEOperateType.Update, dto)).Append("\r\n");
                    sb.Append("End \r\n");
                    move = sb.ToString();
                    SqlParameter[] ps = formulas.CreateSqlParameter(dto);
                    result += cmd.executeNonQuery(move, ps);
                }

                foreach (ReportTemplateModelDTO dto in modelList)
                {
                    sb = new StringBuilder();
                    sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateModel Where TemplateID= '" + TemplateIdLiteral(dto.TemplateID) + "' And Sheet=" + dto.Sheet + ")\r\n  Begin \r\n");
                    sb.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, dto)).Append("\r\n");
                    sb.Append("End \r\n Else \r\n Begin\r\n");
                    sb.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Update, dto)).Append("\r\n");
                    sb.Append("End \r\n");
                    move = sb.ToString();
                    SqlParameter[] ps = model.CreateSqlParameter(dto);
                    result += cmd.executeNonQuery(move, ps);
                }
                sb = new StringBuilder();
                sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateFormat Where TemplateID= '" + TemplateIdLiteral(reportTemplateFormatDTO.TemplateID) + "')\r\n  Begin \r\n");
                sb.Append(ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO)).Append("\r\n");
                sb.Append("End \r\n Else \r\n Begin\r\n");
                sb.Append(ReportTemplateFormat.SqlStringHelper(BEOperateType.Update, reportTemplateFormatDTO)).Append("\r\n");
                sb.Append("End \r\n");
                move = sb.ToString();
                SqlParameter[] SqlPara = new ReportTemplateFormat().CreateSqlParameter(reportTemplateFormatDTO);
                // If nothing in the basic, formula and model steps reported a row, the format
                // upsert is skipped, result stays at most 0, and the branch below rolls back.
                if (result > 0)
                {
                    result = cmd.executeNonQuery(move, SqlPara);
                }
                if (result < 1)
                {
                    cmd.rollback();
                    cmd.Command.Parameters.Clear();
                    WiteLog(move + " Execute: \r\nAt ReportTemplateEntity.UpdateTemplate");
                }
                else
                {
                    // new Guid would throw on a malformed id, but TemplateIdLiteral has already
                    // checked this same id in the format guard above.
                    ReportTemplateBasicDTO reportTemplateBasicDTO = new ReportTemplateBasic().GetTemplateBasicByTemplateID(new Guid(reportTemplateFormatDTO.TemplateID));
                    new FormReportAuth().UpdateMenuCode(reportTemplateBasicDTO);
                    cmd.commit();
                    cmd.Command.Parameters.Clear();
                    new ReportTemplateModel().UpdateCache(modelList, reportTemplateFormatDTO.TemplateID);
                    new ReportTemplateFormat().UpdateCache(reportTemplateFormatDTO);
                }
            }
            catch (Exception x)
            {
                cmd.rollback();
                cmd.Command.Parameters.Clear();
                WiteLog(move + " Execute: " + x.Message + "\r\nAt ReportTemplateEntity.UpdateTemplate");
                // -1 marks a thrown failure, as opposed to the 0-row path above. Both return
                // false.
                result = -1;

            }
            finally
            {
                cmd.close();
            }
            return result > 0 ? true : false;
        }
        //用于系统建账，系统建账首先判断客户，然后根据客户的行业类型导入模板

        public bool ImportReportTemplate(string IDIndustryType, ReportSubSysDTO CurrentSubSys)
        {
            //首先判断模板是否已被导入，如果已导入不再导入。


            string sql = "Select top 1 ReportID from EAP_ReportBasic ";
            // Any row in EAP_ReportBasic counts as already imported, and the method returns true
            // without opening a transaction.
            bool bResult = false;
            if (HasRow(sql))
            {
                return true;
            }
            sql = "";
            DBSession cmd = Command;
            try
            {
                cmd.beginTransaction();
                ReportEntity reportEntity = new ReportEntity();
                //检查是否存在报表,如果存在不需要导入系统报表配置
                if (reportEntity.ExistReport())
                {
                    // Returning here leaves the try without a commit. The finally still closes the
                    // session.
                    return true;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    List<Ufida.T.EAP.FormReport.DTO.ReportTemplateBasicDTO> basicListDeleted = new List<ReportTemplateBasicDTO>();
                    //重复导入，删除模板会彻底清理掉反查到底表
                    basicListDeleted = new ReportTemplateBasic().GetTemplateBasicBySubSys(CurrentSubSys);
                    foreach (ReportTemplateBasicDTO basicDTODeleted in basicListDeleted)
                    {
                        //删除管理员创建的模板，系统模板不需要删除
                        if (string.Compare(basicDTODeleted.Creator, "admin", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (!this.DelTemplate(new Guid(basicDTODeleted.TemplateID)))
                            {
                                return false;
                            }
                        }
                    }
                    // Single quotes in the industry type are doubled, and null becomes an empty
                    // string, before it is spliced into the query.
                    sql = "Select * From EAP_SYSReportTemplateBasic where IDIndustryType='" + (IDIndustryType ?? string.Empty).Replace("'", "''") + "'";
                    List<ReportTemplateFormulasDTO> reportTemplateFormulass = new List<ReportTemplateFormulasDTO>();
                    DataTable dt = cmd.findDataTable(sql);

                    ReportTemplateBasicDTO basicDTO1 = null;
                    ReportTemplateFormatDTO reportTemplateFormatDTO = null;
                    List<ReportTemplateModelDTO> modelList = new List<ReportTemplateModelDTO>();
                    List<ReportTemplateFormulasDTO> _formulasList = new List<ReportTemplateFormulasDTO>();
                    List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();

                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Every imported template keeps the TemplateID of its EAP_SYS row, so
                            // the format, model, formula and keyword rows below are read from the
                            // EAP_SYS tables under that same id.
                            basicDTO1 = new ReportTemplateBasicDTO();
                            basicDTO1.ToSetDataRow(row);
                            basicDTO1.SubSysId = CurrentSubSys.ToString();
                            // All imported templates get this fixed TypeID, and the
                            // ToImportTemplate call below resolves it with IsSystemTemplate when
                            // it chooses the menu-code form.
                            basicDTO1.TypeID = "D344E6B1-25EA-4A8B-BD15-F282DEE4FEB0";
                            basicDTO1.Creator = "admin";
                            basicDTO1.Updater = "";
                            basicDTO1.CreateTime = DateTime.Now;
                            basicDTO1.UpdateDate = DateTime.MaxValue;
                            basicDTO1.TemplateFlag = TemplateFlagDTO.System;
                            reportTemplateFormatDTO = CreateFormatDTO(basicDTO1.TemplateID);
                            modelList = CreateModelDTO(basicDTO1.TemplateID);
                            _formulasList = CreateFormulasDTO(basicDTO1.TemplateID);
                            // Formulas and keywords are written only after ToImportTemplate
                            // succeeds. A false from either the import or the formula insert rolls
                            // back and throws.
                            bResult = this.ToImportTemplate(basicDTO1, modelList, reportTemplateFormatDTO);
                            if (bResult)
                            {
                                bResult = new ReportTemplateFormulas().Create(_formulasList);
                                keyList = CreateReportKeyWordsData(basicDTO1.TemplateID);
                                new ReportKeyWordsData().CreateReportKeyValue(keyList);
                            }
                            if (!bResult)
                            {
                                cmd.rollback();
                                throw new PlatformException("建账复制数据出错");
                            }
                        }
                    }
                    // The commit is reached only when every EAP_SYS row imported. The
                    // PlatformException thrown in the loop is caught just below, rolled back again
                    // and rethrown with the same message.
                    cmd.commit();
                }
            }
            catch (Exception)
            {
                bResult = false;
                cmd.rollback();
                throw new PlatformException("建账复制数据出错");
            }
            finally
            {
                cmd.close();
            }
            // true is returned whenever no exception escaped, whatever bResult last held.
            return true;
        }
        #region 从sys中获取数据
        /// <summary>
        /// Returns the input unchanged once it parses as a GUID, and throws
        /// FormatException("TemplateID") otherwise, including for null. Callers splice the result
        /// into quoted SQL literals.
        /// </summary>
        private static string TemplateIdLiteral(string templateId)
        {
            Guid id;
            if (!Guid.TryParse(templateId, out id))
            {
                throw new FormatException("TemplateID");
            }
            return templateId;
        }
        /// <summary>
        /// Builds the one-row table IWorkPlanForm expects for a workbench entry. Every caller here
        /// passes mustSel false, visible true and isSystem false, with the template's MenuCode and
        /// ReportTemplateBasic.GetMenuCodeNumber() as the order index.
        /// </summary>
        private DataTable CreateTable(string code, int orderIndex, bool mustSel, bool visible, bool isSystem)
        {
            DataTable table = new DataTable();
            DataColumn c1 = new DataColumn("Code", typeof(string));
            table.Columns.Add(c1);
            DataColumn c2 = new DataColumn("OrderIndex", typeof(Int32));
            table.Columns.Add(c2);
            DataColumn c3 = new DataColumn("MustSelect", typeof(bool));
            table.Columns.Add(c3);
            DataColumn c4 = new DataColumn("Visible", typeof(bool));
            table.Columns.Add(c4);
            DataColumn c5 = new DataColumn("IsSystem", typeof(bool));
            table.Columns.Add(c5);
            DataRow row = table.NewRow();
            row["Code"] = code;
            row["OrderIndex"] = orderIndex;
            row["MustSelect"] = mustSel;
            row["Visible"] = visible;
            // The column was added as "IsSystem". The DataRow indexer falls back to a
            // case-insensitive name match, so "isSystem" still finds it.
            row["isSystem"] = isSystem;
            table.Rows.Add(row);
            return table;
        }
        private ReportTemplateFormatDTO CreateFormatDTO(string templateId)
        {
            DBSession cmd = Command;
            ReportTemplateFormatDTO formatDTO = new ReportTemplateFormatDTO();
            string sql = "Select * From EAP_SYSReportTemplateFormat where TemplateId='" + templateId + "'";
            DataTable dt = cmd.findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                formatDTO.ToSetDataRow(dt.Rows[0]);
            }
            return formatDTO;
        }
        private List<Ufida.T.EAP.FormReport.DTO.ReportTemplateModelDTO> CreateModelDTO(string templateId)
        {
            List<Ufida.T.EAP.FormReport.DTO.ReportTemplateModelDTO> list = new List<ReportTemplateModelDTO>();
            Ufida.T.EAP.FormReport.DTO.ReportTemplateModelDTO modelDTO = new ReportTemplateModelDTO();
            DBSession cmd = Command;
            string sql = "Select * From EAP_SYSReportTemplateModel where TemplateId='" + templateId + "'";
            DataTable dt = cmd.findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    modelDTO = new ReportTemplateModelDTO();
                    modelDTO.ToSetDataRow(row);
                    list.Add(modelDTO);
                }
            }
            return list;
        }
        private List<Ufida.T.EAP.FormReport.DTO.ReportTemplateFormulasDTO> CreateFormulasDTO(string templateId)
        {
            List<Ufida.T.EAP.FormReport.DTO.ReportTemplateFormulasDTO> reportTemplateFormulass = new List<ReportTemplateFormulasDTO>();
            DBSession cmd = Command;
            ReportTemplateFormulasDTO dto = null;
            string sql = "Select * From EAP_SYSReportTemplateFormulas where TemplateId='" + templateId + "'";
            DataTable dt = cmd.findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    dto = new ReportTemplateFormulasDTO();
                    dto.ToSetDataRow(row);
                    reportTemplateFormulass.Add(dto);
                }
            }

            return reportTemplateFormulass;
        }
        private List<ReportKeyWordsDataDTO> CreateReportKeyWordsData(string templateId)
        {
            List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
            DBSession cmd = Command;
            ReportKeyWordsDataDTO dto = null;
            string sql = "Select * From EAP_SYSReportKeyWordsData where ID='" + templateId + "' and KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
            DataTable dt = cmd.findDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    dto = new ReportKeyWordsDataDTO();
                    dto.ToSetDataRow(row);
                    keyList.Add(dto);
                }
            }

            return keyList;
        }
        #endregion
        //将模板名称进行重命名
        private void CreateTemplateName(List<ReportTemplateBasicDTO> dtoList, ReportTemplateBasicDTO reportTemplateBasicDTO, ref string OlderName)
        {
            // Reloads all template basics on every call, including each recursive one. A name
            // clashes only with a template of the same TypeID, compared case-insensitively.
            // Example with name "Cash", existing "Cash" and "Cash_1", and counter 1: the first
            // match gives "Cash_1" and counter 2, the recursion matches "Cash_1" and gives
            // "Cash_2". The suffix is always added to the original TemplateName, so names never
            // grow to "Cash_1_2".
            dtoList = new ReportTemplateBasic().GetAllTemplateBasic();
            foreach (ReportTemplateBasicDTO dto in dtoList)
            {
                if (string.Compare(dto.TemplateName, OlderName, StringComparison.OrdinalIgnoreCase) == 0 && dto.TypeID.ToLower() == reportTemplateBasicDTO.TypeID.ToLower())
                {
                    OlderName = reportTemplateBasicDTO.TemplateName + "_" + counter.ToString();
                    counter++;
                    CreateTemplateName(dtoList, reportTemplateBasicDTO, ref OlderName);
                }
            }
        }

        public bool ToImportTemplate(ReportTemplateBasicDTO reportTemplateBasicDTO, List<ReportTemplateModelDTO> modelList, ReportTemplateFormatDTO reportTemplateFormatDTO)
        {
            // Same insert order as CreateTemplate, with three differences. It first renames the
            // template until its name is unique within its type. It copies MenuCode into an empty
            // Code. It inserts the given model and format DTOs without taking styles or
            // TemplateData from SYSTemplateId. The log line names CreateTemplate as its location.
            StringBuilder sb = new StringBuilder();
            ReportTemplateModel model = new ReportTemplateModel();
            string move = "";
            string nameOld = "";
            int result = 0;
            DBSession cmd = Command;
            try
            {
                cmd.beginTransaction();
                nameOld = reportTemplateBasicDTO.TemplateName;
                List<ReportTemplateBasicDTO> dtoList = new List<ReportTemplateBasicDTO>();
                // counter must be reset before renaming, otherwise suffixes would continue from
                // the previous import on this instance.
                counter = 1;
                //模板重命名
                CreateTemplateName(dtoList, reportTemplateBasicDTO, ref nameOld);
                reportTemplateBasicDTO.TemplateName = nameOld;
                reportTemplateBasicDTO.ParentMenuCode = FormReportAuth.top1MenuCode;
                if (IsSystemTemplate(reportTemplateBasicDTO.TypeID))
                {
                    //系统模板
                    reportTemplateBasicDTO.MenuCode = FormReportAuth.top1MenuCode + new ReportTemplateBasic().CreateReportTemplateMenuCode();
                }
                else
                {
                    //自主模板
                    reportTemplateBasicDTO.MenuCode = FormReportAuth.top1MenuCode + "0" + new ReportTemplateBasic().CreateReportTemplateMenuCode();
                }
                //模板code需要跟模板菜单的code保持一致
                if (reportTemplateBasicDTO.Code == null || reportTemplateBasicDTO.Code.Length < 1)
                {
                    reportTemplateBasicDTO.Code = reportTemplateBasicDTO.MenuCode;
                }
                move = ReportTemplateBasic.SqlStringHelper(BEOperateType.Create, reportTemplateBasicDTO);
                result = cmd.executeNonQuery(move);
                if (result < 1)
                {
                    // A failed basic insert leaves the try without commit or rollback, and the
                    // finally closes the session.
                    return false;
                }
                foreach (ReportTemplateModelDTO dto in modelList)
                {
                    sb = new StringBuilder();
                    sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateModel Where TemplateID= '" + TemplateIdLiteral(dto.TemplateID) + "' And Sheet=" + dto.Sheet + ")\r\n  Begin \r\n");
                    sb.Append(ReportTemplateModel.SqlStringHelper(BEOperateType.Create, dto)).Append("\r\n");
                    // An existing sheet with the same TemplateID and Sheet makes the batch return
                    // without inserting. For imports, a sheet already present keeps its old data.
                    sb.Append("End \r\n Else \r\n return \r\n");
                    move = sb.ToString();
                    SqlParameter[] ps = model.CreateSqlParameter(dto);
                    result += Command.executeNonQuery(move, ps);
                }
                move = ReportTemplateFormat.SqlStringHelper(BEOperateType.Create, reportTemplateFormatDTO);

                SqlParameter[] SqlPara = new ReportTemplateFormat().CreateSqlParameter(reportTemplateFormatDTO);
                // As in CreateTemplate, result is replaced by the format insert's count, and that
                // count alone decides the caches and the return value.
                if (result > 0)
                {
                    result = Command.executeNonQuery(move, SqlPara);
                }

                //创建功能按钮和菜单
                new FormReportAuth().AddMenuCode(reportTemplateBasicDTO);
                new FormReportAuth().AddButtonAndAuth(reportTemplateBasicDTO);
                Portal.Interface.IWorkPlanForm planForm = Ufida.T.EAP.Aop.ServiceFactory.getService<Portal.Interface.IWorkPlanForm>();
                int code = ReportTemplateBasic.GetMenuCodeNumber();
                DataTable dt = CreateTable(reportTemplateBasicDTO.MenuCode, code, false, true, false);
                planForm.SaveDefaultWorkPlatFormTable("FiReport", dt, Portal.DTO.WorkPlanForm.ListType.List);

                cmd.commit();
                cmd.Command.Parameters.Clear();

            }
            catch (Exception ex)
            {
                cmd.rollback();
                cmd.Command.Parameters.Clear();
                WiteLog(move + " Execute: " + ex.Message + "\r\nAt ReportTemplateEntity.CreateTemplate");
                result = 0;
            }
            finally
            {
                cmd.close();
            }
            if (result > 0)
            {
                new ReportTemplateBasic().UpdateCache(reportTemplateBasicDTO); //刷新缓存
                new ReportTemplateModel().UpdateCache(modelList, reportTemplateBasicDTO.TemplateID);
                new ReportTemplateFormat().UpdateCache(reportTemplateFormatDTO);
            }
            return result > 0 ? true : false;
        }
        #endregion

        #region 模板数据大小更改：行、列、


        /// <summary>
        /// 修改模板大小
        /// </summary>
        /// <param name="templateId">模板ID</param>
        /// <param name="cols">列</param>
        /// <param name="rows">行</param>
        /// <param name="sheet">当前Sheet</param>
        /// <returns>true:修改成功,false:修改失败</returns>
        public bool UpdateSize(string templateId, int cols, int rows, int sheet)
        {
            // Sets Rows and Cols for one sheet of one template with a parameterized update. A null
            // templateId is sent as an empty string. The session commits even when no row matched,
            // but the method then returns false, because only a positive row count counts as
            // success.
            int result = 0;
            string move = "";
            DBSession cmd = Command;
            try
            {
                cmd.beginTransaction();
                move = "Update EAP_ReportTemplateModel Set Rows=@Rows,Cols=@Cols Where TemplateID=@TemplateID and Sheet=@Sheet";
                SqlParameter[] ps = new SqlParameter[]
                {
                    new SqlParameter("@Rows", rows),
                    new SqlParameter("@Cols", cols),
                    new SqlParameter("@TemplateID", (object)templateId ?? string.Empty),
                    new SqlParameter("@Sheet", sheet)
                };
                result = cmd.executeNonQuery(move, ps);
                cmd.commit();
            }
            catch (Exception ex)
            {
                cmd.rollback();
                result = -1;
                // The logged location text names BE.ReportEntity.CreateReport, so search for that
                // when tracing UpdateSize failures in the log.
                WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                // Parameters are cleared in finally on both paths, because they stay attached to
                // the shared Command.
                cmd.Command.Parameters.Clear();
                cmd.close();
            }
            return result > 0 ? true : false;
        }
        #endregion

        #region 模板类型判断
        /// <summary>
        /// 判断模板为系统模板或是自主模板
        /// </summary>
        /// <param name="typeID">模板类型ID</param>
        /// <returns>True为系统模板,False为自主模板</returns>
        public bool IsSystemTemplate(string typeID)
        {
            // new Guid throws on a null or non-GUID typeID. Only a report type whose IsSystem is
            // exactly 1 counts as system, and any other value means the custom menu-code form with
            // the extra "0".
            ReportType reportType = new ReportType();
            Ufida.T.EAP.FormReport.DTO.ReportTypeDTO reportTypeDTO = reportType.GetReportTypeByID(new Guid(typeID));
            if (reportTypeDTO.IsSystem != 1)
            {
                return false;
            }

            return true;
        }

        #endregion
    }

}
