/*
 * Registers and removes the permission setup that turns a report template into a controlled menu
 * item. That setup is a second-level menu under a subsystem parent, a link into the authorization
 * menu tree, function-permission rows copied from menu FIR20, and a fixed set of toolbar
 * operations. A static map from subsystem ID to parent menu code (GL to FIR06, MC to MC50) is
 * filled once and drives menu parenting as well as two precomputed quoted SQL lists. Each instance
 * takes its platform services from ServiceFactory when constructed and mixes service calls with
 * raw SQL run through a DB session. Setup pairs AddMenuCode with AddButtonAndAuth, and teardown
 * pairs DelButtonAndAuth with DeleteMenuCode.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Dal;
using MenuDTO = Ufida.T.EAP.Privilege.MenuDTO;
using BusOperationDTO = Ufida.T.EAP.Privilege.BusOperationDTO;
using FunctionAuthDTO = Ufida.T.EAP.Privilege.DTO.FunctionAuthDTO;
using ReportTemplateTypeDTO = Ufida.T.TUFO.FormReport.DTO.ReportTypeDTO;
namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 变动表权限
    /// </summary>
    public class FormReportAuth
    {
        /// <summary>
        /// 模板菜单父ID
        /// </summary>
        public static string topMenuCode = "FIReport";
        /// <summary>
        /// 模板菜单父ID
        /// </summary>
        public static string top1MenuCode = "FIR06";

        /// <summary>
        /// 菜单名
        /// </summary>
        public static string Top1MenuName = "财务报表";

        /// <summary>
        /// 平台菜单编码字典，与子系统编码一一对应，用于判断报表与平台的菜单树关系
        /// </summary>
        private static Dictionary<string, string> parentModuleMenuCode = new Dictionary<string, string>();
        /// <summary>
        /// 平台菜单编码字符串，sql语句參數,类似 'fir06','CM50','IA50'
        /// </summary>
        private static string ParentModuleMenuCodeString = string.Empty;

        /// <summary>
        /// 和报表模块菜单编码字典
        /// </summary>
        private static string templateModuleCodeInString = string.Empty;

        /// <summary>
        /// 菜单节点的ID
        /// </summary>
        private const string ParentTreeID = "66";
        /// <summary>
        /// 资源缓存
        /// </summary>
        static Dictionary<string, string> sourceDict = new Dictionary<string, string>();
        /// <summary>
        /// Runs once, before the first static member access or instance creation. The two Add calls
        /// must come before the two string builders, because both builders read the map and store
        /// their results in the static fields.
        /// </summary>
        static FormReportAuth()
        {
            // The map is only filled while it is empty, so a second pass through this code cannot
            // add duplicate keys, which Dictionary.Add would reject with an exception.
            if (parentModuleMenuCode.Keys.Count < 1)
            {
                // Keys are the subsystem IDs that AddMenuCode and UpdateMenuCode pass to the
                // indexer. A template whose SubSysId is neither GL nor MC therefore makes those
                // methods throw KeyNotFoundException.
                parentModuleMenuCode.Add("GL", "FIR06");
                parentModuleMenuCode.Add("MC", "MC50");
                // With both entries present this stores a value such as 'FIR06','MC50' in
                // ParentModuleMenuCodeString.
                GetParentModuleMenuCodeString();
                // Unlike the parent list, this list is filtered by which modules are enabled at
                // the moment the type initializes.
                GetTemplateModuleCodeInString();
            }
        }


        /// <summary>
        /// 取得报表模块菜单编码 sql条拼接参数
        /// 例如：'FIR43','FIR55','FIR60'
        /// </summary>
        public static string GetTemplateModuleCodeInString()
        {
            // Builds a comma-separated list of single-quoted subsystem keys, shaped for use inside
            // a SQL IN clause.
            StringBuilder sb = new StringBuilder();
            ModulesOfTufoHelper modulesOfTufoHelper = new ModulesOfTufoHelper();
            foreach (string key in parentModuleMenuCode.Keys)
            {
                // Only subsystems whose module check passes are listed. For example, with GL
                // enabled and MC disabled the result is 'GL', and with neither enabled it is an
                // empty string.
                if (modulesOfTufoHelper.CheckModuleStringByFunctionEnabled(key))
                {
                    // The first item opens with a bare quote and later items with a comma and
                    // quote, so no leading or trailing comma appears: GL then MC gives 'GL','MC'.
                    sb.Append(sb.Length > 0 ? ",'" : "'");
                    sb.Append(key);
                    sb.Append("'");
                }
            }
            // The static field is overwritten on every call, so it reflects module state as of the
            // latest call rather than only the static constructor's.
            templateModuleCodeInString = sb.ToString();

            return templateModuleCodeInString;
        }

        /// <summary>
        /// 取得平台菜单编码 sql条拼接参数
        /// </summary>
        /// <returns></returns>
        public static string GetParentModuleMenuCodeString()
        {
            // Uses the same quoting scheme as the template list, but over the map's values and
            // with no module filter, so every parent menu code is included.
            StringBuilder sb = new StringBuilder();
            foreach (string value in parentModuleMenuCode.Values)
            {
                sb.Append(sb.Length > 0 ? ",'" : "'");
                sb.Append(value);
                sb.Append("'");
            }
            // The result is kept in the static field as well as returned.
            ParentModuleMenuCodeString = sb.ToString();
            return ParentModuleMenuCodeString;
        }

        /// <summary>
        /// 账户选项服务
        /// </summary>
        IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
        /// <summary>
        /// 菜单服务
        /// </summary>
        IMenuService MenuService = ServiceFactory.getService<IMenuService>();
        /// <summary>
        /// 操作服务
        /// </summary>
        IOperationService OperationService = ServiceFactory.getService<IOperationService>();
        /// <summary>
        /// 功能菜单服务
        /// </summary>
        IFunctionAuthService FunctionAuthService = ServiceFactory.getService<IFunctionAuthService>();
        /// <summary>
        /// 权限服务
        /// </summary>
        IHoldFunctionAuthService authService = ServiceFactory.getService<IHoldFunctionAuthService>();
        /// <summary>
        /// 增加菜单code编码
        /// </summary>
        /// <param name="reportTemplateBasicDTO"></param>
        public void AddMenuCode(ReportTemplateBasicDTO reportTemplateBasicDTO)
        {
            //公共模块-菜单层号、名称固定1
            MenuDTO top1Menu = MenuService.GetMenuNameByCode(top1MenuCode);
            // The shared first-level menu is created only when the lookup by top1MenuCode returns
            // nothing or a menu with an empty name, so repeated calls add it once.
            if (top1Menu == null || top1Menu.Name == null || top1Menu.Name.Length < 1)
            {
                //没有公共模块菜单,先添加公共模块菜单
                bool menuBlnVisibility = false;
                ModulesOfTufoHelper modulesOfTufoHelper = new ModulesOfTufoHelper();
                // Visibility of the shared menu depends on module state. For a non-GL subsystem
                // both GL and that subsystem must be enabled; for example, SubSysId MC with GL
                // enabled but MC disabled gives a hidden menu. For GL itself only GL is checked.
                if (reportTemplateBasicDTO.SubSysId != "GL")
                {
                    menuBlnVisibility = modulesOfTufoHelper.CheckModuleStringByFunctionEnabled("GL")
                        && modulesOfTufoHelper.CheckModuleStringByFunctionEnabled(reportTemplateBasicDTO.SubSysId);
                }
                else
                {
                    menuBlnVisibility = modulesOfTufoHelper.CheckModuleStringByFunctionEnabled("GL");
                }
                // The shared menu sits at grade 1 under topMenuCode, is a non-leaf (EndGrade
                // false) and has a placeholder URL of #, so it serves to group the report menus
                // beneath it.
                MenuDTO menu = new MenuDTO()
                {
                    Code = top1MenuCode,
                    Name = Top1MenuName,
                    Grade = 1,
                    SupMenuID = topMenuCode,
                    EndGrade = false,
                    ShowIndex = 100,
                    RequestUrl = "#",
                    IsItemGroup = false,
                    IsControl = true,
                    AccountType = 0,
                    Visibility = menuBlnVisibility
                };
                // Uses the create variant without cache refresh, as the report menu below does
                // too.
                MenuService.CreateWithoutFreshCache(menu);
            }
            //业务菜单
            MenuDTO menuLevel2 = new MenuDTO()
            {
                Code = reportTemplateBasicDTO.MenuCode,
                Name = reportTemplateBasicDTO.Name,
                Grade = 2,
                SupMenuID = parentModuleMenuCode[reportTemplateBasicDTO.SubSysId],//子系统对应的菜单编码
                EndGrade = true,
                ShowIndex = new ReportTemplateBasic().GetShowIndexInMenu(int.TryParse(reportTemplateBasicDTO.TemplateID, out int templateId) ? templateId : 0), // EAP 报表（002）的模板ID是 GUID，不在 TUFO 模板中：排在最后
                RequestUrl = "TUFO/FormReport/Select.aspx?infoId="
                + reportTemplateBasicDTO.TemplateID.ToString() + "&OperatorType=ReportTemplate&reportName=" + reportTemplateBasicDTO.Name,
                IsItemGroup = false,
                IsControl = true,
                AccountType = 0,
                MenuIn = 1
            };
            //历史数据业务菜单不直接显示
            if (reportTemplateBasicDTO.InSubSys == 1)
            {
                // Only templates flagged InSubSys = 1 get a visible menu; any other value,
                // including 0, registers the menu hidden. UpdateMenuCode applies the same rule.
                menuLevel2.Visibility = true;
            }
            else
            {
                menuLevel2.Visibility = false;
            }
            // The report menu's parent comes from indexing parentModuleMenuCode by SubSysId, which
            // happens after the shared menu may already have been created. ShowIndex uses template
            // ID 0 when TemplateID is not an integer, and the RequestUrl carries TemplateID and
            // the template name as query values.
            MenuService.CreateWithoutFreshCache(menuLevel2);
        }

        /// <summary>
        /// 取得排序号
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        private int CreateMenuOrder(string menuCode)
        {
            // Derives an order number from the last four characters of the menu code.
            string orderStr = string.Empty;
            if (menuCode.Length > 4)
            {
                // Only codes longer than four characters are sliced; for example, FIR0012 gives
                // 0012.
                orderStr = menuCode.Substring(menuCode.Length - 4, 4);
            }
            // 100 is returned only for codes of four characters or fewer, since only then does
            // orderStr stay empty.
            int n = 100;
            if (orderStr.Length > 0)
            {
                // TryParse sets n to 0 when it fails. So FIR0012 returns 12, but FIR06 (slice
                // IR06) returns 0 rather than 100.
                int.TryParse(orderStr, out n);
                return n;
            }
            return n;
        }

        /// <summary>
        /// 增加报表菜单按钮和权限表达式
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        public void AddButtonAndAuth(ReportTemplateBasicDTO tempBasicDTO)
        {
            // Order matters here: AddAuthMenuTreeRelation throws PlatformException for an empty
            // MenuCode, so in that case no function-permission rows or operations are registered.
            // Function permissions are then created before the toolbar operations.
            AddAuthMenuTreeRelation(tempBasicDTO);
            AddTemplateDataFunctionAuth(tempBasicDTO);
            AddCommonBusOPeration(tempBasicDTO);
        }

        /// <summary>
        /// 删除菜单的code值
        /// </summary>
        /// <param name="reportTemplateBasicDTO"></param>
        public void DeleteMenuCode(ReportTemplateBasicDTO reportTemplateBasicDTO)
        {
            string menuCode = reportTemplateBasicDTO.MenuCode;
            try
            {
                // Any exception from the delete is swallowed, so the caller sees no difference
                // between a successful delete, a menu that was already gone, or any other failure.
                MenuService.Delete(menuCode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 删除菜单的按钮和权限表达式
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        public void DelButtonAndAuth(ReportTemplateBasicDTO tempBasicDTO)
        {
            // Teardown runs in this order: operations and function permissions, then the
            // authorization tree relation, then held permissions. Templates of a system type keep
            // their function-permission and held-permission rows; see
            // DeleteFunctionAndBusOPeration and DelAuthByCode.
            DeleteFunctionAndBusOPeration(tempBasicDTO);
            DeleteMenuTreeRelation(tempBasicDTO);
            DelAuthByCode(tempBasicDTO);
        }

        /// <summary>
        /// 更新菜单的code的name
        /// </summary>
        /// <param name="reportTemplateBasicDTO"></param>
        public bool UpdateMenuCode(ReportTemplateBasicDTO reportTemplateBasicDTO)
        {
            // Reads the stored report menu by code and changes only its name, visibility and
            // parent, keeping every other field as stored.
            MenuDTO menuLevel2 = MenuService.GetMenuNameByCode(reportTemplateBasicDTO.MenuCode);
            menuLevel2.Name = reportTemplateBasicDTO.Name;
            //历史数据业务菜单不直接显示
            if (reportTemplateBasicDTO.InSubSys == 1)
            {
                menuLevel2.Visibility = true;
            }
            else
            {
                menuLevel2.Visibility = false;
            }
            //父节点会由于账套的转换改变
            menuLevel2.SupMenuID = parentModuleMenuCode[reportTemplateBasicDTO.SubSysId];//子系统对应的菜单编码
            // The parent is recomputed from SubSysId on every update, so a template whose
            // subsystem moved between GL and MC is re-parented to FIR06 or MC50 here.
            bool isUpdateSuccess = false;
            try
            {
                // Returns false both when Update reports failure and when it throws; the exception
                // itself is discarded.
                isUpdateSuccess = MenuService.Update(menuLevel2);
            }
            catch
            {
                isUpdateSuccess = false;
            }
            return isUpdateSuccess;
        }

        /// <summary>
        /// 更新菜单树的titie
        /// </summary>
        /// <param name="typeDTO"></param>
        /// <returns></returns>
        public bool UpdateMenuTree(ReportTypeDTO typeDTO)
        {
            // The tree ID comes from the DTO's dynamic field MenuTree_ID. When that field is
            // absent or empty, the string -1 is passed as the tree ID instead of an empty value.
            string menuTreeID = typeDTO.GetDynamicFieldValue("MenuTree_ID") != null ? typeDTO.GetDynamicFieldValue("MenuTree_ID").ToString() : string.Empty;
            return MenuService.UpdateMenuTreeTitle(string.IsNullOrEmpty(menuTreeID) ? "-1" : menuTreeID, typeDTO.TypeName);
        }

        /// <summary>
        /// 取得模板所在的报表分类（002 的 FormReportAuth 取它自己的分类）
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        protected virtual ReportTypeDTO GetReportTypeByID(string typeID)
        {
            // Virtual so a subclass can resolve the report type from another source;
            // AddAuthMenuTreeRelation reaches the type only through this method.
            return new ReportType().GetReportTypeByID(typeID);
        }

        /// <summary>
        /// 增加菜单code和表达式树的关系
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        /// <returns></returns>
        public bool AddAuthMenuTreeRelation(ReportTemplateBasicDTO tempBasicDTO)
        {
            // An empty MenuCode throws PlatformException with key FPTool0048 before anything is
            // written; a null MenuCode fails on the Length access instead.
            if (tempBasicDTO.MenuCode.Length < 1)
            {
                throw new PlatformException("FPTool0048");
            }
            bool success = true;
            // The authorization tree node is looked up by the report type's name, not its ID.
            ReportTypeDTO typeDTO = GetReportTypeByID(tempBasicDTO.TypeID);
            string menuTreeID = MenuService.GetAuthMenuTreeID(typeDTO.TypeName);
            if (string.IsNullOrEmpty(menuTreeID))
            {
                // When no node exists, one is created under ParentTreeID 66 using the type ID as
                // node ID and, when numeric, as its order (non-numeric gives 0). The last flag
                // follows the StdAccount account option, which is unboxed straight to bool.
                if ((bool)accountOptionService.GetAccValue(null, "StdAccount"))
                {
                    success = MenuService.AddAuthMenuTree(typeDTO.TypeID, typeDTO.TypeName, int.TryParse(typeDTO.TypeID, out int numbId) ? numbId : 0, ParentTreeID, true);
                }
                else
                {
                    success = MenuService.AddAuthMenuTree(typeDTO.TypeID, typeDTO.TypeName, int.TryParse(typeDTO.TypeID, out int numbId) ? numbId : 0, ParentTreeID, false);
                }
                // The ID is queried again after creation, because the create call returns only a
                // success flag.
                menuTreeID = MenuService.GetAuthMenuTreeID(typeDTO.TypeName);//增加菜单树后，菜单树ID会变化
            }
            List<string> ids = new List<string>();
            // The relation lookup takes a list, so the single menu code is wrapped in one.
            ids.Add(tempBasicDTO.MenuCode);
            // If there is still no tree ID, no relation is written and the method returns the
            // AddAuthMenuTree result.
            if (!string.IsNullOrEmpty(menuTreeID))
            {
                List<MenuTreeRelationDTO> reList = MenuService.GetMenuTreeRelationByMenuCode(ids);
                // A non-null empty list means the menu has no relation yet, so one is added. A
                // null list falls through to the else branch and is handled like an existing
                // relation.
                if (reList != null && reList.Count < 1)
                {
                    // From here success reflects only the relation insert.
                    success = MenuService.AddAuthMenuTreeRelation(menuTreeID, tempBasicDTO.MenuCode, tempBasicDTO.Name);

                    //注册控制菜单时，设置业务组件控制
                    if (success)
                    {
                        //避免菜单树路径表达式未同步，这里整体同步更新
                        string update = string.Format(@"declare @rootid varchar(30)
                                        select @rootid=cast(id as varchar(30)) from Eap_MenuTree  (nolock) where title='原t-ufo'
                                        update Eap_MenuTreeRelation
                                        set  ExpressionName=case when b.SubSysId='MC' then 'MultiCompany' else null end
                                        from Eap_MenuTreeRelation a (nolock),TUFO_ReportTemplateBasic b  (nolock)
                                        where a.MenuCode=b.MenuCode and a.treeid in (
	                                        select id from Eap_MenuTree where inid like @rootid+'%'
                                        ) and b.TemplateID='{0}'  ", EscapeSqlValue(tempBasicDTO.TemplateID));
                        // The SQL first resolves the root node by its title. Then, for every
                        // relation under that root's subtree (matched by inid prefix) whose menu
                        // belongs to this TemplateID, it sets ExpressionName to MultiCompany for
                        // MC templates and to null otherwise.
                        DBSessionFactory.getDBSession().executeNonQuery(update);
                    }

                }
                else
                {
                    //编辑时不更新功能注册，去掉参照后重建注册
                    string upsql = string.Format(@"
                         update Eap_MenuTreeRelation set TreeID='{0}' where MenuCode='{1}'
                        ", EscapeSqlValue(menuTreeID), EscapeSqlValue(tempBasicDTO.MenuCode));
                    // An existing relation is moved to the current tree node, which matters when
                    // the template's report type has changed.
                    DBSession dbssion = DBSessionFactory.getDBSession();
                    dbssion.executeNonQuery(upsql);

                    //多公司报表注册过滤账套
                    if (tempBasicDTO.SubSysId == "MC")
                    {
                        // For MC templates, the menu's MC and FIR2008 function rows are deleted
                        // and the MC rows of menu FIR20 are copied in, with each source row's ID
                        // stored as ControlID. Deleting first means repeated edits do not stack
                        // copies. Other subsystems get only the delete.
                        dbssion.executeNonQuery(string.Format(@"
                            delete from EAP_FunctionAuth where menucode='{0}'  and (name='MC' or functioncode='FIR2008')
                            insert EAP_FunctionAuth (menucode,name,title,tabindex,issystem,functioncode,[description],	ExpressionName,	Category,ControlType,IsHasTag,ControlID )
                            select '{0}','MC',title,tabindex,issystem,functioncode,[description],	ExpressionName,	Category,ControlType,IsHasTag,ID 
                            from EAP_FunctionAuth where name='MC' and menucode='FIR20'
                            ", EscapeSqlValue(tempBasicDTO.MenuCode)));
                    }
                    else
                    {
                        //历史数据报表清除账套控制
                        dbssion.executeNonQuery(string.Format(@"
                            delete from EAP_FunctionAuth where menucode='{0}'  and (name='MC' or functioncode='FIR2008')
                           ", EscapeSqlValue(tempBasicDTO.MenuCode)));
                    }

                }
            }
            // On the edit path success stays true whatever the SQL does, since no executeNonQuery
            // result is read.
            return success;
        }

        /// <summary>
        /// 更新菜单
        /// </summary>
        /// <param name="typeDTO"></param>
        /// <returns></returns>
        private bool UpdateAuthMenuTree(ReportTypeDTO typeDTO)
        {
            // Passes the type ID as the tree node ID, matching how AddAuthMenuTreeRelation creates
            // nodes with typeDTO.TypeID as their ID.
            return MenuService.UpdateMenuTreeTitle(typeDTO.TypeID, typeDTO.TypeName);
        }

        /// <summary>
        /// 菜单是否在权限表达式里面
        /// </summary>
        /// <param name="menucode"></param>
        /// <returns></returns>
        private bool IsMenuCodeInFunctionAuth(string menucode)
        {

            bool inFunctionAuth = false;
            DBSession ddss = DBSessionFactory.getDBSession();
            // Any row for this menu code counts as present; a null table or an empty result means
            // false.
            string sql = string.Format("select id from EAP_FunctionAuth (nolock) where menucode='{0}'", EscapeSqlValue(menucode));
            UFTable table = ddss.findTable(sql);
            if (table != null && table.DataTable != null && table.DataTable.Rows.Count > 0)
            {
                inFunctionAuth = true;
            }
            return inFunctionAuth;
        }

        /// <summary>
        /// 功能菜单
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        private void AddTemplateDataFunctionAuth(ReportTemplateBasicDTO tempBasicDTO)
        {
            // n is the tab index for the permission rows. It is incremented after each action
            // whether or not that action's row is created, so each action keeps a fixed slot:
            // ReadReport 1, Edit 2, Delete 3, Print 4, Export 5, Import 6, SendMail 7, MC 8. Read
            // always uses 0.
            int n = 1;
            bool isMenuCodeInPrivilege = false;
            string MenuCode = tempBasicDTO.MenuCode;
            string ReadAuthID = string.Empty;
            string ReadViewDataAuthID = string.Empty;
            string EditAuthID = string.Empty;
            string DeleteAuthID = string.Empty;
            string PrintAuthID = string.Empty;
            string ExportAuthID = string.Empty;
            string ImpostAuthID = string.Empty;
            string SendMailAuthID = string.Empty;
            string MultiCompanyAuthID = string.Empty;
            string MultiCompanyAuthTitle = string.Empty;
            bool MultiCompanyIsSystem = false;
            //取得权限表达式参照值
            string beforeSql = string.Format(@"select a.* from 
            (	select id,menucode,name,title,tabindex,issystem from EAP_FunctionAuth where menucode='FIR20'
			union
			select -1,'FIR20','ReadReport','查看报表',1,1) a left join 
            ( select * from EAP_FunctionAuth (nolock) where menucode='{0}') b
            on a.name=b.name where b.name is null", EscapeSqlValue(MenuCode));//取菜单状行值，不存在则取模板值
            // The query lists FIR20's function rows plus a union row for ReadReport with id -1,
            // then keeps only the names this menu does not have yet. Running the method again
            // therefore registers only missing actions; for example, if the menu already has Read
            // and Edit, only the other names come back.
            UFTable frdp = new UFTable();
            DBSession dbssion = DBSessionFactory.getDBSession();
            frdp = dbssion.findTable(beforeSql);
            // With nothing missing the method returns here, which also skips the
            // EAP_HoldFunctionAuth delete at its end.
            if (frdp == null || frdp.DataTable == null || frdp.DataTable.Rows.Count < 1)
            {
                return;
            }
            if (frdp != null)
            {
                foreach (DataRow dr in frdp.DataTable.Rows)
                {
                    // Names are lower-cased so matching ignores case. Names outside this list are
                    // ignored, and if several rows share a name, the last one read wins.
                    switch (dr["name"].ToString().ToLower())
                    {
                        case "read":
                            ReadAuthID = dr["id"].ToString();
                            break;
                        case "edit":
                            EditAuthID = dr["id"].ToString();
                            break;
                        case "readreport":
                            ReadViewDataAuthID = dr["id"].ToString();
                            break;
                        case "delete":
                            DeleteAuthID = dr["id"].ToString();
                            break;
                        case "print":
                            PrintAuthID = dr["id"].ToString();
                            break;
                        case "export":
                            ExportAuthID = dr["id"].ToString();
                            break;
                        case "import":
                            ImpostAuthID = dr["id"].ToString();
                            break;
                        case "sendmail":
                            SendMailAuthID = dr["id"].ToString();
                            break;
                        // The MC row also supplies its title and system flag, which the MC
                        // permission copies. Convert.ToBoolean throws InvalidCastException if
                        // issystem is NULL.
                        case "mc":
                            MultiCompanyAuthID = dr["id"].ToString();
                            MultiCompanyAuthTitle = dr["title"].ToString();
                            //多公司报表增加过滤账套控制
                            MultiCompanyIsSystem = Convert.ToBoolean(dr["issystem"]);
                            break;
                    }
                }
            }

            //读取
            FunctionAuthDTO authdto = new FunctionAuthDTO();

            if (!isMenuCodeInPrivilege)
            {
                authdto.ID = string.Empty;
            }

            // Read reuses the DTO created above and is the only row saved through Create instead
            // of the variant without cache refresh. Titles here and below come from the FormReport
            // resource file through GetResourceValue.
            if (!string.IsNullOrEmpty(ReadAuthID))
            {
                authdto.MenuCode = MenuCode;
                authdto.Name = "Read";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon01");
                authdto.TabIndex = 0;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = ReadAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.Create(authdto);
            }
            // The ReadReport ID found above is not copied: this row gets no ControlID, is marked
            // as a system row, and has FunctionCode set to the menu code.
            if (!string.IsNullOrEmpty(ReadViewDataAuthID))
            {
                authdto = new FunctionAuthDTO();
                authdto.ID = string.Empty;
                authdto.MenuCode = MenuCode;
                authdto.Name = "ReadReport";
                authdto.FunctionCode = tempBasicDTO.MenuCode;
                authdto.Description = "查看报表";
                authdto.Title = "查看报表";
                authdto.TabIndex = n;
                authdto.IsSystem = true;
                authdto.Idparent = null;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(EditAuthID))
            {
                //编辑
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "Edit";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon06");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                // Each action row points back to the FIR20 row it came from through ControlID,
                // with ControlType 1.
                authdto.ControlID = EditAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(DeleteAuthID))
            {
                //删除
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "Delete";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon07");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = DeleteAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(PrintAuthID))
            {
                //打印
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "Print";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon03");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = PrintAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(ExportAuthID))
            {
                //导出
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "Export";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon05");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = ExportAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(ImpostAuthID))
            {
                //导入
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "Import";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon04");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = ImpostAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            if (!string.IsNullOrEmpty(SendMailAuthID))
            {
                //发布
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "SendMail";
                authdto.Title = this.GetResourceValue("FormReport", "FPCommon10");
                authdto.TabIndex = n;
                authdto.IsSystem = false;
                authdto.Idparent = null;
                authdto.ControlID = SendMailAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
            }
            n++;
            //多公司报表:账簿过滤
            if (!string.IsNullOrEmpty(MultiCompanyAuthTitle) && tempBasicDTO.SubSysId == "MC")
            {
                // The MC row is added only for MC templates, and only when FIR20 has an MC row
                // this menu still lacks. It carries the MultiCompany expression and the source
                // row's system flag.
                authdto = new FunctionAuthDTO();
                if (!isMenuCodeInPrivilege)
                {
                    authdto.ID = string.Empty;
                }
                authdto.MenuCode = MenuCode;
                authdto.Name = "MC";
                authdto.Title = MultiCompanyAuthTitle;
                authdto.TabIndex = n;
                authdto.IsSystem = MultiCompanyIsSystem;
                authdto.ExpressionName = "MultiCompany";
                authdto.Idparent = null;
                authdto.ControlID = MultiCompanyAuthID;
                authdto.ControlType = 1;
                this.FunctionAuthService.CreateWithnotFreshCache(authdto);
                // The expression is also written straight into the table for this menu's rows
                // named mc. After this block, whatever the subsystem, held-permission rows for
                // every MC menu registered under this TemplateID are deleted.
                dbssion.executeNonQuery(
                    string.Format(@"update EAP_FunctionAuth    set ExpressionName='MultiCompany' where menucode='{0}' and name='mc'"
                                     , EscapeSqlValue(MenuCode)));
            }
            //删除多公司报表重复按钮
            dbssion.executeNonQuery(string.Format(@"delete  from EAP_HoldFunctionAuth where menucode in (
	                select menucode from TUFO_ReportTemplateBasic  (nolock) where  subsysid='mc'   and TemplateID='{0}'
                )", EscapeSqlValue(tempBasicDTO.TemplateID)));
        }

        /// <summary>
        /// 取得资源值
        /// </summary>
        /// <param name="preFileName">资源文件名</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        private string GetResourceValue(string preFileName, string key)
        {
            // The resource file name is turned into the absolute form of /resource/<name>.resx;
            // for example, FormReport maps to /resource/FormReport.resx.
            string resourceFilePath = Ufida.T.EAP.Aop.Util.Constants.getAbsolutePath("/resource/" + preFileName + ".resx");
            // The cache key joins path and key, so the same key in two resource files is cached
            // separately.
            string keyx = resourceFilePath + "_" + key;
            string val = string.Empty;
            // This is double-checked caching. Every lookup takes the lock, and the check inside
            // the lock stops a second thread from adding the same key, which
            // would throw. Two threads may both fetch the value before one of them stores it.
            bool cached;
            lock (sourceDict)
            {
                cached = sourceDict.ContainsKey(keyx);
            }
            if (!cached)
            {
                // The lookup runs outside the lock, so a slow service call does not hold up other
                // threads reading the cache.
                val = ResourceHelper.GetResourceOnService(resourceFilePath, key);
                lock (sourceDict)
                {
                    if (!sourceDict.ContainsKey(keyx))
                    {
                        // The first stored value wins; a thread that lost the race still returns
                        // the value it fetched itself.
                        sourceDict.Add(keyx, val);
                    }
                }
            }
            else
            {
                lock (sourceDict)
                {
                    val = sourceDict[keyx];
                }
            }
            return val;
        }



        /// <summary>
        /// 公用操作
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        private void AddCommonBusOPeration(ReportTemplateBasicDTO tempBasicDTO)
        {
            // Registers 21 toolbar operations in a fixed order with TabIndex 1 to 21 (Read 1, Edit
            // 2, Delete 3, Query 4, and so on up to Exit 21). The last argument of each call is
            // one of Read, Edit, Delete, SendMail, Print, Import or Export, the same action names
            // the function-permission rows use. Query, Find, Sum, ViewTable, CreateMore, Refresh
            // and Exit all pass Read.
            string code = tempBasicDTO.MenuCode;
            object queryID = null;
            int n = 1;
            //查看
            BusOperationDTO opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Read";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon01");
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon01");
            opersql.IsSystem = true;
            // Read is marked IsSystem; apart from Sum when StdAccount is true, every other
            // operation here is not.
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //编辑
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Edit";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon06");
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon06");
            opersql.IsSystem = false;
            OperationService.CreateWithnotFreshCache(opersql, code, "Edit");
            n++;
            //1.删除
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Delete";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon07");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon07");
            queryID = opersql.ID;
            OperationService.CreateWithnotFreshCache(opersql, code, "Delete");
            n++;
            //2.查询
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Query";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon02");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon02");
            queryID = opersql.ID;
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //3.查找
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Find";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon08");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon08");
            queryID = opersql.ID;
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //4.汇总
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Sum";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon09");
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon09");
            // The StdAccount option value is unboxed to bool, so Sum is a system operation only
            // where that option is true.
            if ((bool)accountOptionService.GetAccValue(null, "StdAccount"))
            {
                opersql.IsSystem = true;
            }
            else
            {
                opersql.IsSystem = false;
            }
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //发布
            BusOperationDTO opersql1 = new BusOperationDTO();
            opersql1.ID = string.Empty;
            opersql1.OperationName = "SendMail";
            opersql1.Code = code;
            opersql1.ViewType = 1;
            opersql1.TabIndex = n;
            opersql1.IsSplit = false;
            opersql1.SourceKey = tempBasicDTO.MenuCode;
            opersql1.Title = this.GetResourceValue("FormReport", "FPCommon10");
            opersql1.ParentID = null;
            opersql1.ShortCut = null;
            opersql1.ToolTip = this.GetResourceValue("FormReport", "FPCommon10");
            opersql1.IsSystem = false;
            OperationService.CreateWithnotFreshCache(opersql1, code, "SendMail");
            n++;
            //打印
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Print";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon03");
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon03");
            opersql.IsSystem = false;
            OperationService.CreateWithnotFreshCache(opersql, code, "Print");
            n++;
            //5.导入
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Import";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon11");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon11");
            OperationService.CreateWithnotFreshCache(opersql, code, "Import");
            // queryID is read after the create call. The three child operations below therefore
            // get, as ParentID, whatever ID the Import DTO carries once the service returns.
            queryID = opersql.ID;
            n++;
            //从excel中导入
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ImportExcel";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon13");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon13");
            OperationService.CreateWithnotFreshCache(opersql, code, "Import");

            n++;
            //从xml中导入
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ImportXml";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon12");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon12");
            OperationService.CreateWithnotFreshCache(opersql, code, "Import");
            n++;
            //从cll中导入
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ImportCll";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon19");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon19");
            OperationService.CreateWithnotFreshCache(opersql, code, "Import");
            n++;
            //从多公司导入
            opersql = new BusOperationDTO();
            // MultiImport is the only operation given a fresh GUID instead of an empty ID. It is
            // still parented to Import, and its tooltip uses key FPCommon24 while its title uses
            // FPCommon23.
            opersql.ID = Guid.NewGuid();
            opersql.OperationName = "MultiImport";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon23");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon24");
            OperationService.CreateWithnotFreshCache(opersql, code, "Import");
            n++;
            //6.导出
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "Export";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon14");
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon14");
            opersql.IsSystem = false;
            OperationService.CreateWithnotFreshCache(opersql, code, "Export");
            // The Export DTO's ID after creation likewise becomes the parent of the three export
            // variants that follow.
            queryID = opersql.ID;
            n++;
            //导出excel
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ExportToExcel";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon16");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon16");
            OperationService.CreateWithnotFreshCache(opersql, code, "Export");
            n++;
            //导出xml
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ExportToXml";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon15");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon15");
            OperationService.CreateWithnotFreshCache(opersql, code, "Export");
            n++;
            //导出到cll
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ExportToCll";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon18");
            opersql.IsSystem = false;
            opersql.ParentID = queryID;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon18");
            OperationService.CreateWithnotFreshCache(opersql, code, "Export");
            n++;
            //查看模板
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "ViewTable";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon20");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon20");
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //新建多日期
            opersql = new BusOperationDTO();
            opersql.ID = string.Empty;
            opersql.OperationName = "CreateMore";
            opersql.Code = code;
            opersql.ViewType = 1;
            opersql.TabIndex = n;
            opersql.IsSplit = false;
            opersql.SourceKey = tempBasicDTO.MenuCode;
            opersql.Title = this.GetResourceValue("FormReport", "FPCommon22");
            opersql.IsSystem = false;
            opersql.ParentID = null;
            opersql.ShortCut = null;
            opersql.ToolTip = this.GetResourceValue("FormReport", "FPCommon22");
            queryID = opersql.ID;
            OperationService.CreateWithnotFreshCache(opersql, code, "Read");
            n++;
            //刷新
            BusOperationDTO opersql2 = new BusOperationDTO();
            opersql2.ID = string.Empty;
            opersql2.OperationName = "Refresh";
            opersql2.Code = code;
            opersql2.ViewType = 1;
            opersql2.TabIndex = n;
            opersql2.IsSplit = false;
            opersql2.SourceKey = tempBasicDTO.MenuCode;
            opersql2.Title = this.GetResourceValue("FormReport", "FPCommon17");
            opersql2.ParentID = null;
            opersql2.ShortCut = null;
            opersql2.ToolTip = this.GetResourceValue("FormReport", "FPCommon17");
            opersql2.IsSystem = false;
            // Refresh and Exit are top-level operations with no parent, both passed as Read;
            // Exit's text comes from key FP0096 rather than the FPCommon series.
            OperationService.CreateWithnotFreshCache(opersql2, code, "Read");
            n++;
            //退出
            opersql2 = new BusOperationDTO();
            opersql2.ID = string.Empty;
            opersql2.OperationName = "Exit";
            opersql2.Code = code;
            opersql2.ViewType = 1;
            opersql2.TabIndex = n;
            opersql2.IsSplit = false;
            opersql2.SourceKey = tempBasicDTO.MenuCode;
            opersql2.Title = this.GetResourceValue("FormReport", "FP0096");
            opersql2.ParentID = null;
            opersql2.ShortCut = null;
            opersql2.ToolTip = this.GetResourceValue("FormReport", "FP0096");
            opersql2.IsSystem = false;
            OperationService.CreateWithnotFreshCache(opersql2, code, "Read");
        }

        /// <summary>
        /// 系统模板按钮功能
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        private void DelAuthByCode(ReportTemplateBasicDTO tempBasicDTO)
        {
            //系统模板不注册权限
            if (!IsSystemTemplate(tempBasicDTO.TypeID))
            {
                // Held permissions are removed only for templates whose report type is not a
                // system type.
                authService.DelAuthByCode(tempBasicDTO.MenuCode);
            }
        }
        /// <summary>
        /// 删除菜单树关系
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        private void DeleteMenuTreeRelation(ReportTemplateBasicDTO tempBasicDTO)
        {
            // The relation is removed by menu code alone; the tree node created for the report
            // type is not touched here.
            MenuService.DelAuthMenuTreeRelation(tempBasicDTO.MenuCode);
        }
        /// <summary>
        /// 删除公共按钮
        /// </summary>
        /// <param name="tempBasicDTO"></param>
        private void DeleteFunctionAndBusOPeration(ReportTemplateBasicDTO tempBasicDTO)
        {
            // Operations are deleted for every template; function-permission rows are kept when
            // the report type is a system type.
            OperationService.DeleteWithnotFreshCache(tempBasicDTO.MenuCode);
            //系统模板定制菜单按钮不删除
            if (!IsSystemTemplate(tempBasicDTO.TypeID))
            {
                FunctionAuthService.Delete(tempBasicDTO.MenuCode);
            }
        }
        /// <summary>
        /// 系统报表模板判断
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        private bool IsSystemTemplate(string typeID)
        {
            // Whether a template counts as a system template is decided from its report type ID.
            ReportTemplateEntity report = new ReportTemplateEntity();
            return report.IsSystemTemplate(typeID);
        }

        /// <summary>
        /// sql字符串值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example, ab'c becomes ab''c. Null stays null, which string.Format renders as an
            // empty string, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }
    

}
}
