/*
 * Stores plug-in registrations in EAP_ReportServiceExtend, each with an assembly file, class name,
 * method name, business-process id and extension type, and calls those plug-ins by reflection. The
 * write methods follow the same pattern as the other entities: SqlStringHelper turns a DTO into
 * quoted SQL that runs through the base Create, Update or Del, gated by a before-hook. The query
 * methods append a Where clause to GetSelectSqlMain and map the returned UFTable to DTOs with
 * FormReportAdapter. The four hook methods each look up one registration for the current business
 * process, load its assembly from the configured reflection path, call a public method of the same
 * name on a new instance, and report through the ref isHasFilter whether a non-null result came
 * back.
 */
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Logging;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.DTO;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Ufida.T.TUFO.FormReport.BE
{
	/// <summary>
	/// 报表二次开发服务
	/// </summary>
	[Serializable]
	public class ReportServiceExtend : ReportBusinessEntity
	{
		/// <summary>
		/// Shared logger for the class; warnings for missing plug-in methods and for reflection
		/// failures are written here.
		/// </summary>
		private static readonly Ufida.T.EAP.Logging.ILog Log = Ufida.T.EAP.Logging.LogManager.GetLogger("ReportServiceExtend");

		public ReportServiceExtend()
		{
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value">要转义的值</param>
		/// <returns>转义后的字符串</returns>
		private static string SqlEscape(object value)
		{
			// Null gives an empty string; otherwise each ' in the ToString text is doubled so the
			// value stays inside its quotes.
			return value == null ? string.Empty : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// 添加数据
		/// </summary>
		/// <param name="_ReportServiceExtendDTO">ReportServiceExtendDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool Create(ReportServiceExtendDTO _ReportServiceExtendDTO)
		{
			// A null DTO returns false before any SQL is built.
			if (_ReportServiceExtendDTO == null)
			{
				return false;
			}
			int rtn = -1;
			// The insert runs only when onCreate returns true; otherwise rtn stays -1 and the
			// result is false.
			if (onCreate(_ReportServiceExtendDTO))
			{
				string strSqlstring = SqlStringHelper(BEOperateType.Create, _ReportServiceExtendDTO);
				rtn = base.Create(strSqlstring);
			}
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 添加数据之前
		/// </summary>
		/// <param name="_ReportServiceExtendDTO">ReportServiceExtendDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool onCreate(ReportServiceExtendDTO _ReportServiceExtendDTO)
		{
			return false;
		}
		/// <summary>
		/// 修改数据
		/// </summary>
		/// <param name="_ReportServiceExtendDTO">ReportServiceExtendDTO 数据传输对象 </param>
		/// <returns>true：成功，false：失败</returns>
		public bool Update(ReportServiceExtendDTO _ReportServiceExtendDTO)
		{
			if (_ReportServiceExtendDTO == null)
			{
				return false;
			}
			int rtn = -1;
			if (onCreate(_ReportServiceExtendDTO))
			{
				string strSqlstring = SqlStringHelper(BEOperateType.Update, _ReportServiceExtendDTO);
				rtn = base.Update(strSqlstring);
			}
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 删除数据
		/// </summary>
		/// <param name="extendId">要删除的数据ID</param>
		/// <returns>true：成功，false：失败</returns>

		public bool Delete(object extendId)
		{
			int rtn = -1;
			// onDelete in this class returns true, so the delete runs for any key; a null extendId
			// becomes ExtendId=N''.
			if ((onDelete(extendId)))
			{
                // Removes every row with this ExtendId.
                string strSqlstring = "Delete From EAP_ReportServiceExtend Where ExtendId=N'" + SqlEscape(extendId) + "'";
				rtn = Del(strSqlstring);
			}
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 删除数据之前
		/// </summary>
		/// <param name="extendId">要删除的数据ID</param>
		/// <returns>true：成功，false：失败</returns>

		public bool onDelete(object extendId)
		{
			return true;
		}
		/// <summary>
		/// 根据操作类型生成相应的SQL语句
		/// </summary>
		/// <param name="_BEOperateType">操作类型</param>
		/// <param name="_ReportServiceExtendDTO">ReportServiceExtendDTO 数据传输对象</param>
		/// <returns>SQL语句</returns>
		private string SqlStringHelper(BEOperateType _BEOperateType, ReportServiceExtendDTO _ReportServiceExtendDTO)
		{
			// Remains empty for Delete or any other operation type.
			string sqlCurdstring = string.Empty;
			StringBuilder strSql = new StringBuilder();
			switch (_BEOperateType)
			{
				// The values below must follow this column order: ExtendId, ServiceName, Assembly,
				// ClassName, FuncName, SubSysId, ExtendType.
				case BEOperateType.Create:
                strSql.Append("Insert Into ");
                strSql.Append("EAP_ReportServiceExtend");
				strSql.Append(" ( ");
                strSql.Append("ExtendId");
				strSql.Append(",");
                strSql.Append("ServiceName");
				strSql.Append(",");
                strSql.Append("Assembly");
				strSql.Append(",");
                strSql.Append("ClassName");
				strSql.Append(",");
                strSql.Append("FuncName");
				strSql.Append(",");
                strSql.Append("SubSysId");
                strSql.Append(",");
                strSql.Append("ExtendType");
				strSql.Append(" ) ");
                strSql.Append(" Values( " + "N'" + SqlEscape(_ReportServiceExtendDTO.ExtendId) + "',");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ServiceName) + "',");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.Assembly) + "',");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ClassName) + "',");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.FuncName) + "',");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.SubSysId) + "',");
                // ExtendType is converted with Convert.ToInt32 and written as a plain quoted
                // number, e.g. a value of 2 is written as '2'.
                strSql.Append("'" + Convert.ToInt32(_ReportServiceExtendDTO.ExtendType) + "') ");
				sqlCurdstring = strSql.ToString();
				break;
				case BEOperateType.Update:
                strSql.Append("Update ");
                strSql.Append("EAP_ReportServiceExtend");
				strSql.Append(" Set ");
                strSql.Append("ExtendId" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ExtendId) + "',");
                strSql.Append("ServiceName" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ServiceName) + "',");
                strSql.Append("Assembly" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.Assembly) + "',");
                strSql.Append("ClassName" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ClassName) + "',");
                strSql.Append("FuncName" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.FuncName) + "',");
                strSql.Append("SubSysId" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.SubSysId) + "',");
                strSql.Append("ExtendType" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ExtendType) + "'");
				// Finds the row by ExtendId and writes the same ExtendId back, so the key does not
				// change.
				strSql.Append(" Where ");
                strSql.Append("ExtendId" + "=");
                strSql.Append("N'" + SqlEscape(_ReportServiceExtendDTO.ExtendId) + "'");
				sqlCurdstring = strSql.ToString();
				break;
				case BEOperateType.Delete:
		
				break;
			}
			return sqlCurdstring;
		}

		/// <summary>
		/// 获取查询SqlString的主要部分
		/// </summary>
		/// <returns>返回 string 类型</returns>
		private static string GetSelectSqlMain()
		{
			string sqlmain = string.Empty;
			StringBuilder strSql = new StringBuilder();
			// Selects FileName and Comment as well, two columns that the insert and update here
			// never set.
			strSql.Append(" Select ");
            strSql.Append("ExtendId");
			strSql.Append(",");
            strSql.Append("ServiceName");
			strSql.Append(",");
            strSql.Append("Assembly");
			strSql.Append(",");
            strSql.Append("ClassName");
			strSql.Append(",");
            strSql.Append("FuncName");
			strSql.Append(",");
            strSql.Append("SubSysId");
			strSql.Append(",");
            strSql.Append("ExtendType");
			strSql.Append(",");
            strSql.Append("FileName");
			strSql.Append(",");
            strSql.Append("Comment");
			strSql.Append(" From ");
            strSql.Append("EAP_ReportServiceExtend");
			return strSql.ToString();
		}

		/// <summary>
		/// 获取所有业务流程执行逻辑类型的扩展服务
		/// </summary>
		/// <returns>List,类型为：ReportServiceExtendDTO </returns>
		public List<ReportServiceExtendDTO> GetAllReportServiceExtend()
		{

			// Starts as an empty list, so the caller gets an empty list rather than null when no
			// table comes back.
			List<ReportServiceExtendDTO> list= new List<ReportServiceExtendDTO>();
            // No Where clause: every registration is returned, whatever its SubSysId or
            // ExtendType.
            EAP.Data.UFTable ufTable = GetData(GetSelectSqlMain());
			// When the UFTable has a null DataTable, the empty list is kept; otherwise the adapter
			// builds one DTO per row.
			if (ufTable.DataTable != null)
			{
                list = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(ufTable);
			}
			return list;
		}

		/// <summary>
		/// 获取指定业务流程类型的扩展服务
		/// </summary>
		/// <param name="subSysDTO">ReportSubSysDTO类型</param>
		/// <returns>List,类型为：ReportServiceExtendDTO </returns>
		public List<ReportServiceExtendDTO> GetReportServiceExtendBySubSysId(ReportSubSysDTO subSysDTO)
		{
			List<ReportServiceExtendDTO> list = new List<ReportServiceExtendDTO>();
            // The filter value is the escaped ToString text of the whole subSysDTO, so a match
            // depends on what that type's ToString returns; a null subSysDTO gives SubSysId=N''.
            EAP.Data.UFTable ufTable = GetData(GetSelectSqlMain() + " Where SubSysId=N'" + SqlEscape(subSysDTO) + "'");
			if (ufTable.DataTable != null)
			{
                list = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(ufTable);
			}
			return list;
		}

		/// <summary>
		/// 通过扩展服务类别获取扩展服务对象
		/// </summary>
		/// <param name="ReportServiceExtendType">类型-扩展服务类别</param>
		/// <returns>返回ReportServiceExtendDTO类型</returns>
		public List<ReportServiceExtendDTO> GetByReportServiceExtendType(int ReportServiceExtendType)
		{
			List<ReportServiceExtendDTO> list = new List<ReportServiceExtendDTO>();
			// Compared as a bare number, e.g. type 3 gives  Where ExtendType=3.
			EAP.Data.UFTable ufTable = GetData(GetSelectSqlMain() + " Where ExtendType=" + ReportServiceExtendType.ToString());
			if (ufTable.DataTable != null)
			{
                list = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(ufTable);
			}
			return list;
		}

		/// <summary>
		/// 通过业务流程编码以及扩展服务类型获取单个ReportServiceExtendDTO对象
		/// </summary>
		/// <param name="subSysDTO">业务流程对象 </param>
		/// <param name="extendType">扩展服务类型</param>
		/// <returns>ReportServiceExtendDTO对象</returns>
		private ReportServiceExtendDTO GetReportServiceExtendBySubSysId(ReportSubSysDTO subSysDTO,ReportServiceExtendDTO.ReportServiceExtendType extendType)
		{
			// Returns one registration for a business process and extension type, and is used by
			// each of the four hooks below.
			List<ReportServiceExtendDTO> list = new List<ReportServiceExtendDTO>();
            // Filters on both keys, e.g.  Where SubSysId=N'<escaped subSysDTO text>' And
            // ExtendType='2' for an extension type whose value is 2.
            EAP.Data.UFTable ufTable = GetData(GetSelectSqlMain() + " Where SubSysId=N'" + SqlEscape(subSysDTO) + "' And ExtendType='" + Convert.ToInt32(extendType) + "'");
			if (ufTable.DataTable != null)
			{
                list = FormReportAdapter<ReportServiceExtendDTO>.AdaptToList(ufTable);
			}
			// With no match, a new default DTO is returned instead of null; with several matches,
			// only the first row is used.
			if (list.Count<=0)
			{
				return new ReportServiceExtendDTO();
			}
			return list[0];
		}

        /// <summary>
        /// 供二次开发者实现特殊的逻辑处理需求
        /// </summary>
        /// <param name="currentSubSys">当前所属业务流程，不能为空</param>
        /// <param name="reportType">报表类别，可以为空</param>
        /// <param name="isHasFilter">是否对方法进行处理，二次开发者即使不处理也要对该参数进行赋值，该参数用来判断当前扩展服务是否获取到，如果获取为true，否则为false</param>
        /// <returns>返回所属的模板id列表</returns>
		public List<string> GetTemplateId(ReportSubSysDTO currentSubSys, ReportTypeDTO reportType, ref bool isHasFilter)
		{
			// Looks up this business process's registration for the GetTemplateId extension type.
			ReportServiceExtendDTO serviceDTO = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.GetTemplateId);
			// A plug-in is tried only when the Assembly name is longer than one character and
			// ClassName is not empty; otherwise isHasFilter is set to false and an empty list is
			// returned.
			if (serviceDTO.Assembly.Length > 1 && serviceDTO.ClassName.Length > 0)
			{
				// The path is the configured reflection directory, a backslash and the stored
				// Assembly file name, e.g. directory plus Ext.dll gives directory\Ext.dll.
				string dllpath = ConfigManager.GetInstance().GetReflectionPath() + "\\" + serviceDTO.Assembly;
				try
				{
					// Assembly.LoadFile needs an absolute path. GetType returns null when
					// ClassName is not found, CreateInstance then throws, and the catch below
					// turns that into isHasFilter = false and an empty list.
					Type type = Assembly.LoadFile(dllpath).GetType(serviceDTO.ClassName);
					object plugin = Activator.CreateInstance(type);
					// Looks up a public method with this exact name; several overloads make
					// GetMethod throw AmbiguousMatchException, which is also caught below.
					MethodInfo methodInfo = type.GetMethod("GetTemplateId");
					// The plug-in method receives, in this order, the business process, the report
					// type and the current isHasFilter value.
					object[] parameters = { currentSubSys, reportType, isHasFilter};
					if (methodInfo != null)
					{
						object result = methodInfo.Invoke(plugin,parameters);
						if (result!=null)
						{
							// isHasFilter ends up true exactly when the plug-in returned a
							// non-null value.
							isHasFilter = true;
							// The cast expects List<string>; any other result type throws
							// InvalidCastException, which the catch handles.
							return (List<string>)result;
						}
						isHasFilter = false;
						return new List<string>();
					}
					isHasFilter = false;
					// Reached when the loaded type has no public GetTemplateId: a warning with the
					// DLL path is logged.
					Log.Warn(dllpath + "没有实现接口：GetTemplateId");
					return new List<string>();
				}
				catch (Exception ex)
				{
					// Load, activation, invocation and cast failures all end here, including
					// exceptions thrown inside the plug-in, which Invoke wraps in
					// TargetInvocationException. The text is logged as a warning and an empty list
					// returned, so callers never see the exception.
					isHasFilter = false;

					Log.Warn(ex.ToString());
					return new List<string>();
				}
			}
			else
			{
				isHasFilter = false;
				return new List<string>();
			}

		}

        /// <summary>
        /// 供二次开发者实现特殊的逻辑处理需求
        /// </summary>
        /// <param name="currentSubSys">当前所属业务流程，必传</param>
        /// <param name="templateBasicDTO">所属任务流程下的报表模板对象,可以为null</param>
        /// <param name="isHasFilter">是否对方法进行处理，二次开发者即使不处理也要对该参数进行赋值，该参数用来判断当前扩展服务是否获取到，如果获取为true，否则为false</param>
        /// <returns>返回所属的模板编号列表</returns>
		public List<string> GetReportId(ReportSubSysDTO currentSubSys, ReportTemplateBasicDTO templateBasicDTO, ref bool isHasFilter)
		{

			// Same steps as GetTemplateId, but the method invoked by name is GetReportId and its
			// arguments are the business process, the template object and isHasFilter.
			ReportServiceExtendDTO serviceDTO = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.GetTemplateId);
			if (serviceDTO.Assembly.Length > 1 && serviceDTO.ClassName.Length > 0)
			{
				string dllpath = ConfigManager.GetInstance().GetReflectionPath() + "\\" + serviceDTO.Assembly;
				try
				{
					Type type = Assembly.LoadFile(dllpath).GetType(serviceDTO.ClassName);
					object plugin = Activator.CreateInstance(type);
					MethodInfo methodInfo = type.GetMethod("GetReportId");
					object[] parameters = { currentSubSys,templateBasicDTO,isHasFilter};
					if (methodInfo != null)
					{
						object result = methodInfo.Invoke(plugin, parameters);
						if (result != null)
						{
							// true only for a non-null plug-in result, which must be a
							// List<string> or the cast throws into the catch.
							isHasFilter = true;
							return (List<string>)result;
						}
						isHasFilter = false;
						return new List<string>();
					}
					isHasFilter = false;
					// The loaded type has no public GetReportId; the DLL path is logged.
					Log.Warn(dllpath + "没有实现接口：GetReportId");
					return new List<string>();
				}
				catch (Exception ex)
				{
					isHasFilter = false;
					Log.Warn(ex.ToString());
					return new List<string>();
				}
			}
			else
			{
				isHasFilter = false;
				return new List<string>();
			}
		}

        /// <summary>
        /// 供二次开发者实现特殊的逻辑处理需求
        /// </summary>
        /// <param name="currentSubSys">当前所属业务流程，必传</param>
        /// <param name="modelLis">传入的报表模型数据</param>
        /// <param name="isHasFilter">是否对方法进行处理，二次开发者即使不处理也要对该参数进行赋值，该参数用来判断当前扩展服务是否获取到，如果获取为true，否则为false</param>
        /// <returns>返回处理后的模板模型数据</returns>
		public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO currentSubSys, List<ReportTemplateModelDTO> modelLis, ref bool isHasFilter)
		{
			// Looks up the ProcessTemplateModel registration; the plug-in receives the model list
			// and, when it returns non-null, its list is returned in place of the input.
			ReportServiceExtendDTO serviceDTO = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.ProcessTemplateModel);
			if (serviceDTO.Assembly.Length > 1 && serviceDTO.ClassName.Length > 0)
			{
				string dllpath = ConfigManager.GetInstance().GetReflectionPath() + "\\" + serviceDTO.Assembly;
				try
				{
					Type type = Assembly.LoadFile(dllpath).GetType(serviceDTO.ClassName);
					object plugin = Activator.CreateInstance(type);
					MethodInfo methodInfo = type.GetMethod("ProcessTemplateModel");
					object[] parameters = { currentSubSys, modelLis ,isHasFilter };
					if (methodInfo != null)
					{
						object result = methodInfo.Invoke(plugin, parameters);
						if (result != null)
						{
							isHasFilter = true;
							return (List<ReportTemplateModelDTO>)result;
						}
						// A null result yields a new empty list, not the incoming modelLis, so the
						// original models come back only if the plug-in returns them.
						isHasFilter = false;
						return new List<ReportTemplateModelDTO>();
					}
					isHasFilter = false;
					Log.Warn(dllpath + "没有实现接口：ProcessTemplateModel");
					return new List<ReportTemplateModelDTO>();
				}
				catch (Exception ex)
				{
					// Any failure is logged, and the caller receives an empty list with
					// isHasFilter false.
					isHasFilter = false;
					Log.Warn(ex.ToString());
					return new List<ReportTemplateModelDTO>();
				}
			}
			else
			{
				isHasFilter = false;
				return new List<ReportTemplateModelDTO>();
			}
		}

        /// <summary>
        /// 供二次开发者实现特殊的逻辑处理需求
        /// </summary>
        /// <param name="currentSubSys">当前所属业务流程，必传</param>
        /// <param name="dataList">传入的报表数据</param>
        /// <param name="isHasFilter">是否对方法进行处理，二次开发者即使不处理也要对该参数进行赋值，该参数用来判断当前扩展服务是否获取到，如果获取为true，否则为false</param>
        /// <returns>返回处理后的报表模型数据</returns>
		public List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO currentSubSys, List<ReportDataDTO> dataList, ref bool isHasFilter)
		{
			// Looks up the ProcessReportModel registration; the plug-in receives the report data
			// list and returns the processed list.
			ReportServiceExtendDTO serviceDTO = GetReportServiceExtendBySubSysId(currentSubSys, ReportServiceExtendDTO.ReportServiceExtendType.ProcessReportModel);
			if (serviceDTO.Assembly.Length > 1 && serviceDTO.ClassName.Length > 0)
			{
				string dllpath = ConfigManager.GetInstance().GetReflectionPath() + "\\" + serviceDTO.Assembly;
				try
				{
					Type type = Assembly.LoadFile(dllpath).GetType(serviceDTO.ClassName);
					object plugin = Activator.CreateInstance(type);
					MethodInfo methodInfo = type.GetMethod("ProcessReportModel");
					object[] parameters = { currentSubSys, dataList ,isHasFilter};
					if (methodInfo != null)
					{
						object result = methodInfo.Invoke(plugin, parameters);
						if (result != null)
						{
							isHasFilter = true;
							// The result must be a List<ReportDataDTO>; any other type throws
							// InvalidCastException into the catch below.
							return (List<ReportDataDTO>)result;
						}
						isHasFilter = false;
						// A null result yields an empty list rather than the incoming dataList,
						// with isHasFilter false.
						return new List<ReportDataDTO>();
					}
					isHasFilter = false;
					Log.Warn(dllpath + "没有实现接口：ProcessReportModel");
					return new List<ReportDataDTO>();
				}
				catch (Exception ex)
				{
					// Any load, activation, invocation or cast failure is logged as a warning and
					// ends with an empty list and isHasFilter false.
					isHasFilter = false;
					Log.Warn(ex.ToString());
					return new List<ReportDataDTO>();
				}
			}
			else
			{
				isHasFilter = false;
				return new List<ReportDataDTO>();
			}
		}
	}
}
