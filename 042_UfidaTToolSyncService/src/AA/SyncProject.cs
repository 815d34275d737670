/*
 * Copies projects from a downloaded source set into the target account through IProjectService.
 * The constructor that takes a manager registers the instance and describes a FindList download
 * under key "Project", filtered to marketing organ '1' or none; both Sync() and SyncReferDto read
 * that download. SetDTO decides for each project whether the target already has it by code. For a
 * new project it fills the creation date, marketing organ and project class, resolving the class
 * through SyncProjectClass only when SM option IsProgramDossier is on. Sync() gathers new projects
 * in targetlist and creates them afterwards, while SyncReferDto creates a single project on demand
 * and the list overloads map many.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncProject : SyncBase
    {
        #region 通过外键获取本单位的对应项目并创建

        /// <summary>
        /// Maps each project, keyed by its source ID string, to the result of SyncReferDto, which
        /// is null where the project was not found or not created. Duplicate IDs make
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, ProjectDTO> SyncReferDto(List<ProjectDTO> list)
        {
            Dictionary<string, ProjectDTO> dict = new Dictionary<string, ProjectDTO>();

            foreach (ProjectDTO _dto in list)
            {
                dict.Add(_dto.ID.ToString(), SyncReferDto(_dto));
            }

            return dict;
        }

        /// <summary>
        /// Source projects, loaded lazily here or reloaded by Sync().
        /// </summary>
        IList sourcealllist;
        public ProjectDTO SyncReferDto(ProjectDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetDownLoadData("Project") as IList;
            }
            bool IsFind = false;

            //首先去当前集合里取得当前ID的实体
            foreach (ProjectDTO prDTO in sourcealllist)
            {
                // Lookup is by exact Code. The matching source entry is cloned, so later changes
                // do not touch the cache.
                if (dto.Code == prDTO.Code)
                {
                    dto = (ProjectDTO)prDTO.Clone();
                    IsFind = true;
                    break;
                }
            }

            if (!IsFind)
            {
                return null;
            }
            // SetDTO returns null for a project of another marketing organ or one lacking a
            // required class, and that null passes straight through. A New result is created, and
            // a failed create also gives null.
            ProjectDTO ProjectDTO = SetDTO(dto);
            if (ProjectDTO != null)
            {
                if (ProjectDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    ProjectDTO = Sync(ProjectDTO);
                }

                if (ProjectDTO != null)
                {
                    ProjectDTO.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
                }
            }
            return ProjectDTO;
        }
        #endregion
        private IProjectService service = ServiceFactory.getService<IProjectService>();
        /// <summary>
        /// Collects new projects during Sync(). Because it is a field, its contents stay after a
        /// run.
        /// </summary>
        private IList<ProjectDTO> targetlist = new List<ProjectDTO>();

        public SyncProject() { ModelName = "项目"; }

        public SyncProject(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "项目";
            // FindList on IProjectService with an empty first argument and a filter for organ '1'
            // or none.
            StructRemoteServicePara _para = new StructRemoteServicePara();
            _para.Key = "Project";
            _para.Caption = "项目";
            _para.typeOfInterface = typeof(IProjectService);
            _para.methodName = "FindList";
            _para.methodArgs = new object[2];
            _para.methodArgs[0] = string.Empty;
            _para.methodArgs[1] = "idMarketingOrgan='1' or idMarketingOrgan is null";
            AddTasksPara(_para);

        }

        /// <summary>
        /// 同步一个类型的数据
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<ProjectDTO> list)
        {
            foreach (ProjectDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// 同步单个DTO
        /// </summary>
        /// <param name="dto"></param>
        public ProjectDTO Sync(ProjectDTO dto)
        {
            try
            {
                // Any exception is caught, counted on this instance and on Logs, logged through
                // WriteErrLog, and turned into a null return.
                service.Create(dto);
                syncSucessCount++;
                Logs.ProjectSucCount++;
            }
            catch (System.Exception ex)
            {
                syncFailCount++;
                Logs.ProjectFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
                dto = null;
            }
            return dto;
        }
        private void WriteErrLog(ProjectDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("项目")
              .Append("；编号：" + dto.Code)
              .Append("；名称：" + dto.Name)
              .AppendLine(System.Environment.NewLine + "错误原因：" + errmsg);

            // Failed codes build up comma-separated, for example "X1" and then "X1,X2".
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            Logs.WriteLog(sb.ToString());
        }
        #region 通过外键获取本单位的对应项目并创建
        /// <summary>
        /// Same mapping as SyncReferDto(List&lt;ProjectDTO&gt;) under another name.
        /// </summary>
        public Dictionary<string, ProjectDTO> SyncReferDtoList(List<ProjectDTO> list)
        {
            Dictionary<string, ProjectDTO> dict = new Dictionary<string, ProjectDTO>();

            foreach (ProjectDTO _dto in list)
            {
                dict.Add(_dto.ID.ToString(), SyncReferDto(_dto));
            }

            return dict;
        }
        #endregion

        public override void Sync()
        {
            // Range AARange.所有 skips the step.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.所有)
            {
                return;
            }
            sourcealllist = GetDownLoadData("Project") as IList;
            if (sourcealllist != null)
            {
                if (sourcealllist.Count > 0)
                {

                    foreach (ProjectDTO dto in sourcealllist)
                    {
                        ProjectDTO ProjectDTO = SetDTO(dto);
                        if (ProjectDTO != null)
                        {
                            // New projects are gathered and created together once the whole source
                            // list has been prepared.
                            if (ProjectDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                            {
                                targetlist.Add(ProjectDTO);
                            }
                        }
                    }
                    if (targetlist != null)
                    {
                        if (targetlist.Count > 0)
                        {
                            Sync(targetlist);
                        }
                    }
                }
            }
        }

        public override void Synced()
        {
            // The summary is written only for AARange.仅基础档案, and its total is successes plus
            // failures, for example 3 + 1 = 4.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.仅基础档案)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步项目成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条项目")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条项目");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的项目编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }

        }

        /// <summary>
        /// 同步完成后，写日志
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sb = new StringBuilder();
            // Reads the Logs project counters, while the failed codes are this instance's.
            sb.Append(" 同步项目成功，总共" + (Logs.ProjectSucCount + Logs.ProjectFailCount).ToString() + "条项目")
                .Append("， 同步成功" + Logs.ProjectSucCount.ToString() + "条项目");
            if (syncNoSucess_Codes.Length > 0)
            {
                sb.Append("，没有成功的项目编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return sb.ToString();
        }
        public ProjectDTO SetDTO(ProjectDTO proDto)
        {
            // Existence in AA_Project by code decides between building a new project and adopting
            // the target's own record.
            ProjectDTO proDtoNew = (ProjectDTO)proDto.Clone();
            bool isExistDt = DBNewOperate.IsTableHasData("select * from AA_Project where code ='" + covertstr(proDto.Code) + "'");
            bool isUpdate = true;
            string Code = proDtoNew.Code;
            string Name = proDtoNew.Name;
            bool IsMultiMarketing = false;
            IAccountOptionService AccountOptionService = ServiceFactory.getService<IAccountOptionService>();

            // Multi-marketing mode is on only when the APP option is exactly "1".
            if (AccountOptionService.GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                IsMultiMarketing = true;
            }
            else
            {
                IsMultiMarketing = false;
            }

            // In that mode, a project of any organ other than "1" is dropped with null.
            if (IsMultiMarketing && proDtoNew.IdMarketingOrgan != null && proDtoNew.IdMarketingOrgan.ToString() != "1")
            {
                return null;
            }

            if (isExistDt)
            {
                isUpdate = false;
            }
            if (isUpdate)
            {
                proDtoNew.Code = Code;

                proDtoNew.Name = Name;
                proDtoNew.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                // The creation date is the local time at which this project is prepared.
                proDtoNew.SetFieldValue("madedate", System.DateTime.Now);

                bool isPrjClass = false;
                // Project class handling depends on the SM option IsProgramDossier being "1".
                if (AccountOptionService.GetAccountInfo("SM", "IsProgramDossier").Value == "1")
                {
                    isPrjClass = true;
                }
                else
                {
                    isPrjClass = false;
                }
                // Four cases follow. If a class is required but missing, WriteErrLog is called and
                // null is returned; the code joins the failed list, but neither counter changes.
                // If a class is present and required, it is resolved through a new
                // SyncProjectClass sharing syncConfigInfo, and cleared if that gives null. If a
                // class is present but not required, it is cleared. If there is no class and none
                // is required, the cloned values are left as they are.
                if (proDto.ProjectClass == null)
                {
                    if (isPrjClass)
                    {
                        WriteErrLog(proDto, "在转换项目时：目标账套启用项目分类管理，但是来源的项目没有分类");
                        return null;
                    }
                }
                if (proDto.ProjectClass != null)
                {
                    if (isPrjClass)
                    {
                        ProjectClassDTO prjclssdto = new SyncProjectClass() { syncConfigInfo = this.syncConfigInfo }.SyncReferDto(proDto.ProjectClass);
                        if (prjclssdto != null)
                        {
                            proDtoNew.@class = prjclssdto;
                            proDtoNew.Idclass = prjclssdto.ID.ToString();
                        }
                        else
                        {
                            proDtoNew.@class = null;
                            proDtoNew.Idclass = null;
                        }
                    }
                }
                if (proDto.ProjectClass != null && !isPrjClass)
                {
                    proDtoNew.@class = null;
                    proDtoNew.Idclass = null;
                }

                // The marketing organ follows the target: cleared when multi-marketing is off, "1"
                // when it is on.
                if (!IsMultiMarketing)
                {
                    proDtoNew.IdMarketingOrgan = null;
                    proDtoNew.MarketingOrgan = null;
                }
                else
                {
                    proDtoNew.IdMarketingOrgan = "1";
                }

                proDtoNew.Disabled = false;
                // Every new project gets the dynamic field idProjectClass set to null, separately
                // from Idclass above.
                proDtoNew.SetDynamicFieldValue("idProjectClass", null);
            }
            else
            {
                IList p = null;
                if (isExistDt)
                {
                    // Existing project: the target record replaces the copy, with the last row
                    // winning. It is returned without any new-project fields being set.
                    p = service.FindList("*", "Code ='" + covertstr(proDto.Code) + "'");
                }
                foreach (object obj in p)
                {
                    proDtoNew = (ProjectDTO)((ProjectDTO)obj).Clone();
                }
                return proDtoNew;
            }
            
            return proDtoNew;
        }
    }
}
