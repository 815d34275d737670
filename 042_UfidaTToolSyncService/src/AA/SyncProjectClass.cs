/*
 * Copies project classes downloaded from a source into the target account, creating only those
 * whose code is not yet in the AA_ProjectClass table. The SyncManager constructor registers the
 * instance and a download task under the key "ProjectClass". Sync() walks that download, reshapes
 * each record through SetDTO and creates the new ones through Sync(dto). SetDTO resolves a
 * record's parent by calling SyncReferDto, which reshapes and, if needed, creates the parent
 * first, so a new parent exists before its child. sourcealllist is shared by these methods and
 * loaded lazily when SyncReferDto or SetDTO runs before Sync().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncProjectClass:SyncBase
    {
        /// <summary>
        /// Downloaded source records, filled by Sync() or on first use by SyncReferDto or SetDTO.
        /// </summary>
        IList sourcealllist;
        IProjectClassService service = ServiceFactory.getService<IProjectClassService>();
        IUserDefineArticleService userDefservice = ServiceFactory.getService<IUserDefineArticleService>();
        IList<ProjectClassDTO> targetlist = new List<ProjectClassDTO>();
        /// <summary>
        /// Sets only the model name; unlike the SyncManager constructor it registers nothing and
        /// adds no download task.
        /// </summary>
        public SyncProjectClass()
        {
            this.ModelName = "项目分类";
            
        }

        /// <summary>
        /// Maps each input ID string to its resolved target DTO; Dictionary.Add throws if two
        /// inputs share an ID.
        /// </summary>
        public Dictionary<string, ProjectClassDTO> SyncReferDto(List<ProjectClassDTO> list)
        {
            Dictionary<string, ProjectClassDTO> dic = new Dictionary<string, ProjectClassDTO>();
            foreach (ProjectClassDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return dic;
        }

        /// <summary>
        /// Swaps the passed DTO for a clone of the source record with the same ID, if there is one,
        /// and reshapes it through SetDTO. If the result is new it is created at once. The result
        /// is either the existing target record or the freshly created one, ready to be attached as
        /// a reference.
        /// </summary>
        public ProjectClassDTO SyncReferDto(ProjectClassDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetDownLoadData("ProjectClass") as IList;
            }

            foreach (ProjectClassDTO item in sourcealllist)
            {
                // IDs are compared as upper-cased strings, so "ab12" and "AB12" match.
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as ProjectClassDTO;
                    break;
                }
            }
            ProjectClassDTO newdto=SetDTO(dto);
            
            if (newdto!=null)
            {
                if (newdto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    this.Sync(newdto);
                }
                // Whether it was created or found, the returned DTO no longer reports New to the
                // caller that attaches it as a reference.
                newdto.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            }

            return newdto;

        }

        
        /// <summary>
        /// 创建新实例，并注册要同步的内容
        /// </summary>
        /// <param name="manager">同步服务管理器</param>
        public SyncProjectClass(SyncManager manager)
        {
            // The manager's list gets this instance before the download task is added.
            manager.syncList.Add(this);
            this.ModelName = "项目分类";

            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "ProjectClass";
            para.Caption = "项目分类";
            para.typeOfInterface = typeof(IProjectClassService);
            para.methodName = "FindList";
            // An empty first argument and the filter "1=1", which is true for every row, so the
            // download covers all project classes.
            para.methodArgs = new object[]{string.Empty,"1=1"};
            AddTasksPara(para);
        }

        public void Sync(IList<ProjectClassDTO> list)
        {
            foreach (ProjectClassDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary> 
        /// 真正的同步操作
        /// </summary>
        /// <param name="dto">要同步的数据</param>
        public void Sync(ProjectClassDTO dto)
        {
            try
            {
                userDefservice.Create("ProjectClassDTO", dto);
                Logs.ProjectClsSucCount++;
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                syncFailCount++;
                Logs.ProjectClsFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
            }
        }
        /// <summary>
        /// Writes code, name and reason to the log and appends the code to the comma-separated
        /// failure list; failures "01" then "02" give "01,02".
        /// </summary>
        private void WriteErrLog(ProjectClassDTO dto, string errmsg)
        {

            StringBuilder sb = new StringBuilder();
            sb.Append("项目分类")
            .Append("；编号：").Append(dto.Code)
            .Append("；名称：").Append(dto.Name)
            .AppendLine(Environment.NewLine + "错误原因：" + errmsg);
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

        public Dictionary<string, ProjectClassDTO> SyncReferDtoList(List<ProjectClassDTO> list)
        {
            Dictionary<string, ProjectClassDTO> dic = new Dictionary<string, ProjectClassDTO>();
            foreach (ProjectClassDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dic;
        }
        /// <summary>
        /// Runs only when the account option SM/IsProgramDossier has the value "1" and the sync
        /// range is not VoucherWithOutBasAccount.
        /// </summary>
        public override void Sync()
        {
            bool bSpider = false;
            //自动载入档案体系

            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("SM", "IsProgramDossier").Value == "1")
            {
                bSpider = true;
            }
            else
            {
                bSpider = false;
            }
            if (!bSpider) return;

            if (ContextManager.syncConfigInfo.AA.AASyncRange ==AARange.VoucherWithOutBasAccount)
            {
                return;
            }
            sourcealllist = GetDownLoadData("ProjectClass") as IList;
            if (sourcealllist != null && sourcealllist.Count > 0)
            {

                foreach (ProjectClassDTO dto in sourcealllist)
                {
                    // A parent may already have been created through recursion earlier in this
                    // loop. SetDTO then finds its code in the table and returns the existing
                    // record, not marked New, so it is not created twice.
                    ProjectClassDTO newDto = SetDTO(dto);

                    if (newDto != null && newDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        this.Sync(newDto);
                    }

                }
                if (targetlist != null && targetlist.Count > 0)
                {
                    this.Sync(targetlist);
                }

            }
        }

        /// <summary>
        /// The summary is written only when the sync range is OnlyBasAccount.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.OnlyBasAccount)
            {

                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步项目分类成功，总共" + (syncSucessCount + syncFailCount) + "条项目分类")
                .Append("， 同步成功" + syncSucessCount + "条项目分类");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的项目分类编号分别为： " + syncNoSucess_Codes);
                }

                Logs.WriteLog(sb.ToString(), LogLevel.journaling);
            }
        }
        /// <summary>
        /// Totals come from the Logs counters, while the failed codes come from this instance. For
        /// example, 3 successes and 1 failure give a total of 4 and a success count of 3.
        /// </summary>
        public string GetLogString()
        {
            string rell = string.Empty;
            StringBuilder sb = new StringBuilder();
          
                sb.Append(" 同步项目分类成功，总共" + (Logs.ProjectClsSucCount + Logs.ProjectClsFailCount) + "条项目分类")
        .Append("， 同步成功" + Logs.ProjectClsSucCount + "条项目分类");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的项目分类编号分别为： " + syncNoSucess_Codes);
                }


            return sb.ToString();
        }



        /// <summary>
        /// 把源服务器端的dto整形成目标服务器端的dto
        /// </summary>
        /// <param name="pcDto">来自源服务器端的dto</param>
        /// <returns>整形后的dto</returns>
        public ProjectClassDTO SetDTO(ProjectClassDTO pcDto)
        {
            ProjectClassDTO dto = pcDto.Clone() as ProjectClassDTO;

            // The code goes through covertstr before it is placed in the SQL text.
            bool isResult = DBNewOperate.IsTableHasData("select * from AA_ProjectClass where code ='"+ covertstr(pcDto.Code) +"'");
            bool isadd = true;
            string tempcode = dto.Code;
            string tempname = dto.Name;
            if (isResult)
            {
                isadd = false;
            }
            if (isadd)
            {
                dto.Code = tempcode;
                dto.Name = tempname;
                dto.Status = DTOStatus.New;

                dto.SetFieldValue("madedate", System.DateTime.Now);
                // inid is cleared on the new record rather than carried over from the source.
                dto.SetFieldValue("inid", null);
                // A null or empty idparent means a top-level class and skips parent resolution.
                object parentid =dto.GetFieldValue("idparent");
                if (parentid != null && parentid.ToString() != string.Empty)
                {
                    if (sourcealllist == null)
                    {
                        sourcealllist = GetDownLoadData("ProjectClass") as IList;
                    }
                    // If no source record matches parentid, this blank DTO is what gets passed to
                    // SyncReferDto.
                    ProjectClassDTO Parent= new ProjectClassDTO();
                    foreach (ProjectClassDTO item in sourcealllist)
                    {
                        if (parentid.ToString().ToUpper() == item.ID.ToString().ToUpper())
                        {
                            Parent = item.Clone() as ProjectClassDTO;
                            break;
                        }
                    }
                    // The recursion climbs the chain. For class 0101 under 01, SetDTO(0101) calls
                    // SyncReferDto(01), which creates 01 if its code is absent. Only then does
                    // 0101 receive 01's target ID.
                    ProjectClassDTO newDto = SyncReferDto(Parent);
                    dto.Parent =newDto;
                    // The parent ID stored is the target-side ID, which differs from the source ID
                    // when the parent already existed.
                    dto.SetFieldValue("Idparent", newDto.ID);
                }
            }
            else
            {
                IList list = null;
                if (isResult)
                    list = service.FindList("*", "Code ='" + covertstr(pcDto.Code) + "'");
                // If several rows share the code, the last one returned is kept.
                foreach (ProjectClassDTO temp in list)
                {
                    dto = temp.Clone() as ProjectClassDTO;
                }
            }
            return dto;
        }
    }
}
