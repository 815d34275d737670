/*
 * Stores rows in EAP_ReportServiceExtend that tie a subsystem and an extension type to a plugin
 * assembly file and a class name, and calls those plugins by reflection. Writes build quoted,
 * escaped SQL, pass a hook check first, and succeed only for a positive row count. GetTemplateId,
 * GetReportId, ProcessTemplateModel and ProcessReportModel each fetch the first row for the
 * subsystem and one extension type, load that assembly from ConfigManager's reflection path,
 * create the class and invoke its method of the same name. isHasFilter comes back true only when
 * the plugin returned non-null; a missing method, a null return or an exception gives an empty
 * list and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using System.Reflection;
using Ufida.T.EAP.FormReport.Config;
using Ufida.T.EAP.Logging;
using System.Data;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// ReportServiceExtend业务实体类[业务实体类]
    /// </summary>
    [Serializable]
    public class ReportServiceExtend : ReportBusinessEntity
    {
        #region 日志
        /// <summary>
        /// 日志
        /// </summary>
        static readonly ILog log = LogManager.GetLogger("ReportServiceExtend");
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportServiceExtend()
        {

        }
        #endregion

        #region Create
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="_ReportServiceExtendDTO"></param>
        /// <returns></returns>
        public bool Create(ReportServiceExtendDTO _ReportServiceExtendDTO)
        {
            //检验参数
            if (_ReportServiceExtendDTO == null)
            {
                // A null DTO is rejected before SqlStringHelper dereferences its fields.
                return false;
            }

            // 执行操作
            int count = -1;
            // The insert runs only when onCreate approves the DTO. Otherwise count stays -1 and
            // the result is false.
            if (onCreate(_ReportServiceExtendDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportServiceExtendDTO);
                count = base.Create(sql);
            }

            //检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create前执行的方法，类似于事件
        /// </summary>
        /// <param name="_ReportServiceExtendDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportServiceExtendDTO _ReportServiceExtendDTO)
        {
            // Both Create and Update consult this hook, so it decides for inserts and updates
            // alike.
            return false;
        }
        #endregion

        #region Update
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="_ReportServiceExtendDTO"></param>
        /// <returns></returns>
        public bool Update(ReportServiceExtendDTO _ReportServiceExtendDTO)
        {
            //检验参数
            if (_ReportServiceExtendDTO == null)
            {
                return false;
            }

            // 执行操作
            int count = -1;
            // The update is gated by the same onCreate hook as Create, so whatever that hook
            // returns for a DTO applies to updates as well.
            if (onCreate(_ReportServiceExtendDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Update, _ReportServiceExtendDTO);
                // Zero affected rows, meaning no row has this ExtendId, gives false.
                count = base.Update(sql);
            }

            //检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="extendId"></param>
        /// <returns></returns>
        public bool Delete(Guid extendId)
        {
            // 执行操作
            int count = -1;
            if (onDelete(extendId))
            {
                // The Guid is written in its default hyphenated form, which contains no quote, so
                // it is not escaped. Every row with that ExtendId is removed.
                string sql = "Delete From EAP_ReportServiceExtend Where " +
                    "ExtendId" + "='" + extendId.ToString() + "'";
                count = base.Del(sql);
            }

            //检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete前执行的方法，类似于事件
        /// </summary>
        /// <param name="extendId"></param>
        /// <returns></returns>
        public bool onDelete(Guid extendId)
        {
            // This returns true for every id, so Delete always sends its DELETE and the result
            // depends only on the affected-row count.
            return true;
        }
        #endregion

        #region SqlStringHelper
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Null gives '' and any other value has its ToString() quotes doubled, e.g. A'B
            // becomes A''B. The callers supply the enclosing quotes.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// SqlStringHelper
        /// </summary>
        /// <param name="_BEOperateType">_BEOperateType:操作类型(提供增删改查四种)</param>
        /// <param name="_ReportServiceExtendDTO">_ReportServiceExtendDTO:传入DTO不可为NULL</param>
        /// <returns></returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportServiceExtendDTO _ReportServiceExtendDTO)
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Only Create and Update build text; Delete and other operations return the empty
            // string, and Delete writes its own statement.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sb.Append("Insert Into ");
                    sb.Append("EAP_ReportServiceExtend");
                    sb.Append(" ( ");
                    sb.Append("ExtendId");
                    sb.Append(",");
                    sb.Append("ServiceName");
                    sb.Append(",");
                    sb.Append("Assembly");
                    sb.Append(",");
                    sb.Append("ClassName");
                    sb.Append(",");
                    sb.Append("FuncName");
                    sb.Append(",");
                    sb.Append("SubSysId");
                    sb.Append(",");
                    sb.Append("ExtendType");
                    sb.Append(" ) ");

                    // Six values pass through EscapeSqlValue. ExtendType is converted on its own
                    // below.
                    sb.Append(" Values( '");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ExtendId));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ServiceName));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.Assembly));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ClassName));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.FuncName));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.SubSysId));
                    sb.Append("','");

                    // ExtendType goes through Convert.ToInt32 and not through escaping, so an enum
                    // value is written as its number in quotes, e.g. '2'. A value that
                    // Convert.ToInt32 can't convert throws here, before any SQL runs.
                    sb.Append(Convert.ToInt32(_ReportServiceExtendDTO.ExtendType));
                    sb.Append("') ");

                    sql = sb.ToString();
                    break;
                case BEOperateType.Update:
                    sb.Append("Update ");
                    sb.Append("EAP_ReportServiceExtend");
                    sb.Append(" Set ");
                    // ExtendId is set and used as the WHERE key with the same value, so the id
                    // can't change. FileName and Comment are not in this statement, so an update
                    // leaves them as they were.
                    sb.Append("ExtendId");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ExtendId));
                    sb.Append("',");

                    sb.Append("ServiceName");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ServiceName));
                    sb.Append("',");

                    sb.Append("Assembly");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.Assembly));
                    sb.Append("',");

                    sb.Append("ClassName");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ClassName));
                    sb.Append("',");

                    sb.Append("FuncName");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.FuncName));
                    sb.Append("',");

                    sb.Append("SubSysId");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.SubSysId));
                    sb.Append("',");

                    sb.Append("ExtendType");
                    sb.Append("='");
                    sb.Append(Convert.ToInt32(_ReportServiceExtendDTO.ExtendType));
                    sb.Append("'");

                    sb.Append(" Where ");
                    sb.Append("ExtendId");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportServiceExtendDTO.ExtendId));
                    sb.Append("'");

                    sql = sb.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }

            return sql;
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// GetSelectSqlMain
        /// </summary>
        /// <returns>SQL</returns>
        private static string GetSelectSqlMain()
        {
            string sql = "";
            StringBuilder sb = new StringBuilder();
            // Selects nine columns, including FileName and Comment, which Create and Update never
            // write. The leading space and the missing Where let the query methods append their
            // own filters.
            sb.Append(" Select ");
            sb.Append("ExtendId");
            sb.Append(",");
            sb.Append("ServiceName");
            sb.Append(",");
            sb.Append("Assembly");
            sb.Append(",");
            sb.Append("ClassName");
            sb.Append(",");
            sb.Append("FuncName");
            sb.Append(",");
            sb.Append("SubSysId");
            sb.Append(",");
            sb.Append("ExtendType");
            sb.Append(",");
            sb.Append("FileName");
            sb.Append(",");
            sb.Append("Comment");
            sb.Append(" From ");
            sb.Append("EAP_ReportServiceExtend");

            sql = sb.ToString();
            return sql;
        }

        /// <summary>
        /// 获取所有自定义拓展实体
        /// </summary>
        /// <returns></returns>
        public List<ReportServiceExtendDTO> GetAllReportServiceExtend()
        {
            List<ReportServiceExtendDTO> serviceExtendList = new List<ReportServiceExtendDTO>();
            // Reads every row with no filter. If the returned table has no DataTable, the empty
            // list is returned and no mapping is attempted.
            UFTable aTable = GetData(GetSelectSqlMain());
            if (aTable.DataTable != null)
            {
                // FormReportAdapter maps the table's rows onto ReportServiceExtendDTO objects.
                serviceExtendList = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(aTable);
            }
            return serviceExtendList;
        }

        /// <summary>
        /// 获得子系统的拓展实现参数(元数据)
        /// </summary>
        /// <param name="subSysDTO"></param>
        /// <returns></returns>
        public List<ReportServiceExtendDTO> GetReportServiceExtendBySubSysId(ReportSubSysDTO subSysDTO)
        {
            List<ReportServiceExtendDTO> serviceExtendList = new List<ReportServiceExtendDTO>();
            // The subsystem is matched through subSysDTO.ToString(), escaped, against SubSysId,
            // and rows of every extension type come back. A null subSysDTO throws
            // NullReferenceException before the query runs.
            UFTable aTable = GetData(GetSelectSqlMain() + " Where " + "SubSysId" + "='" + EscapeSqlValue(subSysDTO.ToString()) + "'");
            if (aTable.DataTable != null)
            {
                serviceExtendList = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(aTable);
            }
            return serviceExtendList;
        }

        /// <summary>
        /// 通过拓展类型 获取拓展实体
        /// </summary>
        /// <param name="ReportServiceExtendType"></param>
        /// <returns></returns>
        public List<ReportServiceExtendDTO> GetByReportServiceExtendType(int ReportServiceExtendType)
        {
            List<ReportServiceExtendDTO> serviceExtendList = new List<ReportServiceExtendDTO>();
            // ExtendType is compared as an unquoted number here, e.g. 3 gives "... Where
            // ExtendType=3". An int's ToString() holds only digits and a sign, so no escaping is
            // needed.
            UFTable aTable = GetData(GetSelectSqlMain()
                                    + " Where " + "ExtendType"
                                    + "=" + ReportServiceExtendType.ToString());
            if (aTable.DataTable != null)
            {
                serviceExtendList = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(aTable);
            }
            return serviceExtendList;
        }

        /// <summary>
        /// 获得子系统的拓展实现参数(元数据)
        /// </summary>
        /// <param name="subSysDTO"></param>
        /// <param name="extendType"></param>
        /// <returns></returns>
        private ReportServiceExtendDTO GetReportServiceExtendBySubSysId(ReportSubSysDTO subSysDTO, ReportServiceExtendDTO.ReportServiceExtendType extendType)
        {
            List<ReportServiceExtendDTO> serviceExtendList = new List<ReportServiceExtendDTO>();
            // Filters on both the subsystem and the extension type. Here the ExtendType number is
            // quoted, e.g. ExtendType='3', unlike GetByReportServiceExtendType.
            UFTable aTable = GetData(GetSelectSqlMain()
                                    + " Where " + "SubSysId" + "='" + EscapeSqlValue(subSysDTO.ToString())
                                    + "' And " + "ExtendType"
                                    + "='" + Convert.ToInt32(extendType) + "'");
            if (aTable.DataTable != null)
            {
                serviceExtendList = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(aTable);
            }
            // No match gives a new default DTO instead of null. With several matches only the
            // first row is used, and with no ORDER BY the database decides which row comes first.
            if (serviceExtendList.Count <= 0)
            {
                return new ReportServiceExtendDTO();
            }
            return serviceExtendList[0];
        }

        /// <summary>
        /// 获得模板ID(模糊区间)
        /// </summary>
        /// <param name="currentSubSys"></param>
        /// <param name="reportType"></param>
        /// <param name="isHasFilter"></param>
        /// <returns></returns>
        public List<string> GetTemplateId(ReportSubSysDTO currentSubSys, ReportTypeDTO reportType, ref bool isHasFilter)
        {
            // Reads the FctType_ReportExtend row for the subsystem. GetReportId reads the same
            // kind of row, so one plugin class serves both methods.
            ReportServiceExtendDTO classData = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.FctType_ReportExtend);
            string reflectionClassName = "";
            string reflectionMethodName = "";
            string fullFilePath = "";
            #region 反射参数获取
            // A plugin counts as configured only when the Assembly value has at least two
            // characters and ClassName at least one. Otherwise the method returns an empty list
            // with isHasFilter false and never touches reflection.
            if (classData.Assembly.Length > 1 && classData.ClassName.Length > 0)
            {
                // reflectionClassName receives the Assembly column, which is used as a file name,
                // and reflectionMethodName receives the ClassName column, which is used as a type
                // name.
                reflectionClassName = classData.Assembly;
                reflectionMethodName = classData.ClassName;
                // The file path is the reflection path, a backslash, then the Assembly value.
                fullFilePath = ConfigManager.GetInstance().GetReflectionPath() + @"\" + reflectionClassName;
            }
            else
            {
                isHasFilter = false;
                return new List<string>();
            }
            #endregion

            #region 获取程序集
            Assembly assembly = null;
            Type type;
            object plugin = null;
            List<string> lis = new List<string>();
            try
            {
                // Assembly.LoadFile needs an absolute path. A relative path or a missing file
                // throws, and the catch below handles it.
                assembly = Assembly.LoadFile(fullFilePath);
                // GetType looks the type up by its full name and returns null when it isn't found.
                // Activator.CreateInstance(null) then throws ArgumentNullException, which the
                // catch handles. The class also needs a public parameterless constructor.
                type = assembly.GetType(reflectionMethodName);
                plugin = Activator.CreateInstance(type);
                // GetMethod by name finds only a public method and throws AmbiguousMatchException
                // if several public overloads share the name. That exception is caught as well.
                MethodInfo runMethod = type.GetMethod("GetTemplateId");
                // The argument order must match the plugin method: subsystem, report type, bool.
                // isHasFilter is copied into the array by value, and anything the plugin writes to
                // a ref third parameter lands in pram[2], which is never read back.
                object[] pram = new object[] { currentSubSys, reportType, isHasFilter };
                if (runMethod != null)
                {
                    // An exception thrown inside the plugin reaches the catch below wrapped in
                    // TargetInvocationException.
                    object returned = runMethod.Invoke(plugin, pram);
                    if (returned != null)
                    {
                        // isHasFilter reflects only whether the plugin returned non-null. If the
                        // return value is not a List<string>, the cast throws InvalidCastException
                        // and the catch gives an empty list and false.
                        isHasFilter = true;
                        lis = (List<string>)returned;
                    }
                    else
                    {
                        isHasFilter = false;
                        lis = new List<string>();
                    }
                }
                else
                {
                    isHasFilter = false;
                    // A missing method is logged as a warning and not treated as an error, so the
                    // caller simply gets no filter.
                    log.Warn(fullFilePath + "没有实现接口：GetTemplateId");
                    lis = new List<string>();
                }
                return lis;
            }
            catch (Exception ex)
            {
                isHasFilter = false;
                // The full exception text is logged at warning level and nothing is rethrown, so
                // callers can't tell a failure from an empty result except through this log.
                log.Warn(ex.ToString());
                return new List<string>();
            }
            #endregion
        }

        /// <summary>
        /// 获得报表ID(精准查找)
        /// </summary>
        /// <param name="currentSubSys"></param>
        /// <param name="templateBasicDTO"></param>
        /// <param name="isHasFilter"></param>
        /// <returns></returns>
        public List<string> GetReportId(ReportSubSysDTO currentSubSys, ReportTemplateBasicDTO templateBasicDTO, ref bool isHasFilter)
        {
            // Uses the same FctType_ReportExtend row as GetTemplateId, so both methods load the
            // same assembly and class.
            ReportServiceExtendDTO classData = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.FctType_ReportExtend);
            string reflectionClassName = "";
            string reflectionMethodName = "";
            string fullFilePath = "";
            #region 反射参数获取
            // The same configuration check as GetTemplateId: an Assembly value shorter than two
            // characters or an empty ClassName returns an empty list with isHasFilter false.
            if (classData.Assembly.Length > 1 && classData.ClassName.Length > 0)
            {
                reflectionClassName = classData.Assembly;
                reflectionMethodName = classData.ClassName;
                fullFilePath = ConfigManager.GetInstance().GetReflectionPath() + @"\" + reflectionClassName;
            }
            else
            {
                isHasFilter = false;
                return new List<string>();
            }
            #endregion

            #region 获取程序集
            Assembly assembly = null;
            Type type;
            object plugin = null;
            List<string> lis = new List<string>();
            try
            {
                assembly = Assembly.LoadFile(fullFilePath);
                type = assembly.GetType(reflectionMethodName);
                plugin = Activator.CreateInstance(type);
                // Only a public method named GetReportId is looked up. More than one public
                // overload with that name throws, and the catch handles it.
                MethodInfo runMethod = type.GetMethod("GetReportId");
                // The plugin method must accept the subsystem, the template basic DTO and a bool,
                // in that order. Changes the plugin makes to the bool are not read back.
                object[] pram = new object[] { currentSubSys, templateBasicDTO, isHasFilter };
                if (runMethod != null)
                {
                    object returned = runMethod.Invoke(plugin, pram);
                    if (returned != null)
                    {
                        isHasFilter = true;
                        // A non-null result is cast to List<string>; a result of another type
                        // throws and is caught.
                        lis = (List<string>)returned;
                    }
                    else
                    {
                        isHasFilter = false;
                        lis = new List<string>();
                    }
                }
                else
                {
                    isHasFilter = false;
                    log.Warn(fullFilePath + "没有实现接口：GetReportId");
                    lis = new List<string>();
                }
                return lis;
            }
            catch (Exception ex)
            {
                // Every exception from loading through invocation ends here and returns an empty
                // list with isHasFilter false.
                isHasFilter = false;
                log.Warn(ex.ToString());
                return new List<string>();
            }
            #endregion
        }

        /// <summary>
        /// 处理模板实体集
        /// </summary>
        /// <param name="currentSubSys"></param>
        /// <param name="modelLis"></param>
        /// <param name="isHasFilter"></param>
        /// <returns></returns>
        public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO currentSubSys, List<ReportTemplateModelDTO> modelLis, ref bool isHasFilter)
        {
            // Reads the FctType_TemplateModel row, which can name a different assembly and class
            // than the report-extension methods.
            ReportServiceExtendDTO classData = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.FctType_TemplateModel);
            string reflectionClassName = "";
            string reflectionMethodName = "";
            string fullFilePath = "";
            #region 反射参数获取
            if (classData.Assembly.Length > 1 && classData.ClassName.Length > 0)
            {
                reflectionClassName = classData.Assembly;
                reflectionMethodName = classData.ClassName;
                fullFilePath = ConfigManager.GetInstance().GetReflectionPath() + @"\" + reflectionClassName;
            }
            else
            {
                isHasFilter = false;
                return new List<ReportTemplateModelDTO>();
            }
            #endregion

            #region 获取程序集
            Assembly assembly = null;
            Type type;
            object plugin = null;
            List<ReportTemplateModelDTO> lis = new List<ReportTemplateModelDTO>();
            try
            {
                assembly = Assembly.LoadFile(fullFilePath);
                type = assembly.GetType(reflectionMethodName);
                plugin = Activator.CreateInstance(type);
                MethodInfo runMethod = type.GetMethod("ProcessTemplateModel");
                // The caller's modelLis is handed to the plugin, which may change it in place,
                // since the same list object is passed.
                object[] pram = new object[] { currentSubSys, modelLis, isHasFilter };
                if (runMethod != null)
                {
                    // The plugin's return value replaces the input. If it returns null, the method
                    // returns a new empty list and not modelLis, so a caller that needs the
                    // original models must keep its own reference.
                    object returned = runMethod.Invoke(plugin, pram);
                    if (returned != null)
                    {
                        isHasFilter = true;
                        lis = (List<ReportTemplateModelDTO>)returned;
                    }
                    else
                    {
                        isHasFilter = false;
                        lis = new List<ReportTemplateModelDTO>();
                    }
                }
                else
                {
                    isHasFilter = false;
                    // The warning names the assembly path, so the missing method can be traced to
                    // the row's Assembly value.
                    log.Warn(fullFilePath + "没有实现接口：ProcessTemplateModel");
                    lis = new List<ReportTemplateModelDTO>();
                }
                return lis;
            }
            catch (Exception ex)
            {
                // On any exception the caller again receives an empty list and not modelLis.
                isHasFilter = false;
                log.Warn(ex.ToString());
                return new List<ReportTemplateModelDTO>();
            }
            #endregion
        }

        /// <summary>
        /// 处理报表数据实体集
        /// </summary>
        /// <param name="currentSubSys"></param>
        /// <param name="dataList"></param>
        /// <param name="isHasFilter"></param>
        /// <returns></returns>
        public List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO currentSubSys, List<ReportDataDTO> dataList, ref bool isHasFilter)
        {
            // Reads the FctType_ReportModel row for the subsystem. The plugin class must expose a
            // public ProcessReportModel.
            ReportServiceExtendDTO classData = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.FctType_ReportModel);
            string reflectionClassName = "";
            string reflectionMethodName = "";
            string fullFilePath = "";
            #region 反射参数获取
            // If no usable Assembly and ClassName are configured, an empty list comes back and
            // dataList is not returned.
            if (classData.Assembly.Length > 1 && classData.ClassName.Length > 0)
            {
                reflectionClassName = classData.Assembly;
                reflectionMethodName = classData.ClassName;
                fullFilePath = ConfigManager.GetInstance().GetReflectionPath() + @"\" + reflectionClassName;
            }
            else
            {
                isHasFilter = false;
                return new List<ReportDataDTO>();
            }
            #endregion

            #region 获取程序集
            Assembly assembly = null;
            Type type;
            object plugin = null;
            List<ReportDataDTO> lis = new List<ReportDataDTO>();
            try
            {
                assembly = Assembly.LoadFile(fullFilePath);
                type = assembly.GetType(reflectionMethodName);
                plugin = Activator.CreateInstance(type);
                MethodInfo runMethod = type.GetMethod("ProcessReportModel");
                // dataList is passed as the same list object, so in-place changes by the plugin
                // are visible to the caller even when the plugin's result is discarded.
                object[] pram = new object[] { currentSubSys, dataList, isHasFilter };
                if (runMethod != null)
                {
                    object returned = runMethod.Invoke(plugin, pram);
                    if (returned != null)
                    {
                        isHasFilter = true;
                        // A non-null return must be a List<ReportDataDTO>; any other type throws
                        // InvalidCastException, which is caught below.
                        lis = (List<ReportDataDTO>)returned;
                    }
                    else
                    {
                        isHasFilter = false;
                        lis = new List<ReportDataDTO>();
                    }
                }
                else
                {
                    isHasFilter = false;
                    log.Warn(fullFilePath + "没有实现接口：ProcessReportModel");
                    lis = new List<ReportDataDTO>();
                }
                // The returned list is whatever the plugin produced, or a new empty list when the
                // method is missing or returned null.
                return lis;
            }
            catch (Exception ex)
            {
                // On failure isHasFilter is false and the caller's dataList is not handed back.
                isHasFilter = false;
                log.Warn(ex.ToString());
                return new List<ReportDataDTO>();
            }
            #endregion
        }
        #endregion
    }
}
