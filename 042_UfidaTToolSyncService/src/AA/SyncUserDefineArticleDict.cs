/*
 * Copies user-defined archive dictionary entries, which are the structures that
 * SyncUserDefineArticle reads back. The manager constructor registers this instance and queues one
 * task that downloads every entry through FindListForReference. That task uses the key
 * "UserDefineArticleDict", the key SyncUserDefineArticle.Sync passes to GetDownLoadData. SetDTO
 * checks each entry's code against the local dictionary table, and Sync creates new entries,
 * counting results and gathering failed codes for Synced() to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.AA.DTO.UserDefineArticle;
using System.Collections;
using Ufida.T.EAP.Aop;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 同步自定义档案过程
    /// </summary>
    public class SyncUserDefineArticleDict : SyncBase
    {
        /// <summary>
        /// Used by SetDTO to load the existing local entry with a matching code.
        /// </summary>
        private IUserDefineArticleDictService service = ServiceFactory.getService<IUserDefineArticleDictService>();

        public SyncUserDefineArticleDict()
        {
            ModelName = "自定义档案结构";
        }

        /// <summary>
        /// Results are keyed by the source ID string, so a repeated ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, UserDefineArticleDictDTO> SyncReferDto(List<UserDefineArticleDictDTO> list)
        {
            Dictionary<string, UserDefineArticleDictDTO> result = new Dictionary<string, UserDefineArticleDictDTO>();
            foreach (UserDefineArticleDictDTO dto in list)
            {
                //这里同步关联数据，主要是为下面的分类做准备
                result.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return result;
        }

        /// <summary>
        /// Only maps the entry. Unlike SyncUserDefineArticle.SyncReferDto, nothing is created here,
        /// and an Add-status result is left for the caller to pass to Sync.
        /// </summary>
        public UserDefineArticleDictDTO SyncReferDto(UserDefineArticleDictDTO dto)
        {
            return SetDTO(dto);
        }

        /// <summary>
        /// </summary>
        /// <param name="manager"></param>
        public SyncUserDefineArticleDict(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "自定义档案结构";
            // All dictionary entries are fetched with no arguments under this single key.
            StructRemoteServicePara keyPara = new StructRemoteServicePara();
            keyPara.Key = "UserDefineArticleDict";
            keyPara.typeOfInterface = typeof(IUserDefineArticleDictService);
            keyPara.methodName = "FindListForReference";
            keyPara.Caption = "自定义档案结构";
            keyPara.methodArgs = new object[] { };
            this.AddTasksPara(keyPara);
        }

        public void Sync(IList<UserDefineArticleDictDTO> list)
        {
            foreach (UserDefineArticleDictDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary>
        /// A failed Create is counted and logged with the entry's code, name and error, and the
        /// code is appended comma-separated, for example "D01,D02". The exception is not rethrown.
        /// </summary>
        public void Sync(UserDefineArticleDictDTO dto)
        {
            try
            {
                ServiceFactory.getService<IUserDefineArticleDictService>().Create(dto);
                this.syncSucessCount++;
            }
            catch (Exception ex)
            {
                this.syncFailCount++;

                StringBuilder logContent = new StringBuilder();
                logContent.Append("自定义档案结构").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(System.Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                //记录没有成功的编号集  
                if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
                {
                    syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    syncNoSucess_Codes.Append("," + dto.Code);
                }
                //写入日志
                Logs.WriteLog(logContent.ToString());
            }
        }

        public Dictionary<string, UserDefineArticleDictDTO> SyncReferDtoList(List<UserDefineArticleDictDTO> list)
        {
            Dictionary<string, UserDefineArticleDictDTO> result = new Dictionary<string, UserDefineArticleDictDTO>();
            foreach (UserDefineArticleDictDTO dto in list)
            {
                //这里同步关联数据，主要是为下面的分类做准备
                result.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return result;
        }

        /// <summary>
        /// The total is successes plus failures, and it is written at Warning level in every case.
        /// </summary>
        public override void Synced()
        {
            StringBuilder logContent = new StringBuilder();
            logContent.Append(" 同步自定义档案结构成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条").Append("， 同步成功" + this.syncSucessCount.ToString() + "条");
            //有不成功的编号
            if (this.syncNoSucess_Codes.Length > 0)
            {
                logContent.Append("，没有成功的自定义档案结构编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            Logs.WriteLog(logContent.ToString(), LogLevel.Warning);
        }

        /// <summary>
        /// 设置dto
        /// </summary>
        /// <returns></returns>
        public UserDefineArticleDictDTO SetDTO(UserDefineArticleDictDTO uddDto)
        {
            // A cloned entry with Add status is returned when eap_userdefinearticledict has no row
            // with that code. Otherwise the last matching local row is cloned and returned with
            // its loaded status.
            UserDefineArticleDictDTO forsaveDto = (UserDefineArticleDictDTO)uddDto.Clone();
            bool hasSameCode = DBNewOperate.IsTableHasData("select * from eap_userdefinearticledict where code ='" + this.covertstr(uddDto.Code) + "'");
            bool syncSucess = true;
            string code = forsaveDto.Code;
            string name = forsaveDto.Name;

            if (hasSameCode)
            {
                syncSucess = false;
            }
            if (syncSucess)
            {
                forsaveDto.Code = code;
                forsaveDto.Name = name;
                forsaveDto.Status = DTOStatus.Add;
            }
            else
            {
                //先查询注册表为code的那一栏
                IList listNewinfo = service.FindList("*", "Code ='" + this.covertstr(uddDto.Code) + "'");
                foreach (UserDefineArticleDictDTO dictdto in listNewinfo)
                {
                    forsaveDto = (UserDefineArticleDictDTO)dictdto.Clone();
                }
            }
            return forsaveDto;
        }

    }
}
