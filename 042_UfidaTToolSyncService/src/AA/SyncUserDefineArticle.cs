/*
 * Copies user-defined archive records into the local store, one article table per dictionary
 * entry. The constructor that takes a manager registers this instance and queues one SearchPage
 * download task per local dictionary entry. For a dictionary whose structure type is "分类", it also
 * queues a task for the class article named by that dictionary's first record. Sync() later reads
 * those downloads back by the same keys and creates class records before the items that point to
 * them. Each record goes through SetDTO, which either builds a new Add-status record linked to the
 * local class or returns the existing local record with the same code. Creation counts successes
 * and failures and gathers failed codes, and Synced() reports them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Domains;
using Ufida.T.Tool.Sync.Interface;
using System.Collections;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.AA.DTO.UserDefineArticle;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DBLayer;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 档案同步服务
    /// </summary>
    public class SyncUserDefineArticle : SyncBase
    {
        /// <summary>
        /// Holds dictionary entries. The manager constructor fills it from the local dictionary
        /// service, and Sync() replaces it with the downloaded "UserDefineArticleDict" data.
        /// </summary>
        private IList sourcealllistdict;
        /// <summary>
        /// Used by the constructor to page local records and by SetDTO to look up records by code;
        /// Sync(string, DTO) fetches its own instance for Create.
        /// </summary>
        private IUserDefineArticleService service = ServiceFactory.getService<IUserDefineArticleService>();

        /// <summary>
        /// Only sets the model name: no download tasks are queued and no manager is joined, so this
        /// instance serves direct SyncReferDto or SetDTO calls.
        /// </summary>
        public SyncUserDefineArticle()
        {
            ModelName = "自定义档案";
        }

        /// <summary>
        /// Each element must be a UserDefineArticleDTO or the foreach cast throws. Results are
        /// keyed by the source ID string, so a repeated ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, DTO> SyncReferDto(string articlename, string articleclassname, List<DTO> list)
        {
            Dictionary<string, DTO> result = new Dictionary<string, DTO>();
            foreach (UserDefineArticleDTO dto in list)
            {
                //这里同步关联数据，主要是为下面的分类做准备
                result.Add(dto.ID.ToString(), SyncReferDto(articlename, articleclassname, dto));
            }
            return result;
        }

        /// <summary>
        /// SetDTO decides whether the record is new: only an Add-status result (no local row with
        /// that code) is created through Sync. Either way the status is then set to Unchanged. For
        /// example, with code "A01" absent locally, the record is created and returned as
        /// Unchanged; with "A01" present, a clone of the local row is returned.
        /// </summary>
        public DTO SyncReferDto(string articlename, string articleclassname, DTO dto)
        {
            DTO newdto = SetDTO(articlename, articleclassname, dto);
            if (newdto != null)
            {
                if (newdto.Status == DTOStatus.Add)
                {
                    this.Sync(articlename, newdto);
                }
                newdto.Status = DTOStatus.Unchanged;
            }
            return newdto;
        }

        /// <summary>
        /// </summary>
        /// <param name="manager"></param>
        public SyncUserDefineArticle(SyncManager manager)
        {
            // Joins the manager's list before any tasks are queued.
            manager.syncList.Add(this);
            ModelName = "自定义档案";
            //1个自定义档案表创建一个ParaList
            IUserDefineArticleDictService dictservice = ServiceFactory.getService<IUserDefineArticleDictService>();
            sourcealllistdict = dictservice.FindListForReference() as IList;
            if (sourcealllistdict != null && sourcealllistdict.Count > 0)
            {
                foreach (UserDefineArticleDictDTO dictdto in sourcealllistdict)
                {
                    // The key "UserDefineArticle" + dictionary name is the same key Sync() passes
                    // to GetDownLoadData, so the two must stay in step.
                    StructRemoteServicePara keyPara = new StructRemoteServicePara();
                    keyPara.Key = "UserDefineArticle" + dictdto.Name;
                    keyPara.Caption = "自定义档案";
                    keyPara.typeOfInterface = typeof(IUserDefineArticleService);
                    keyPara.methodName = "SearchPage";
                    // The "1=1" filter selects every row of that article.
                    keyPara.methodArgs = new object[] { dictdto.Name, "1=1", string.Empty };
                    //关联自定义档案的任务创建一个迭代
                    this.AddTasksPara(keyPara);

                    // Local records are read here only so the first one can name the class
                    // article.
                    IList list = service.SearchPage(dictdto.Name, "1=1", string.Empty) as IList;
                    if (list != null && list.Count > 0)
                    {
                        // Counts records so that only the first one triggers the class task.
                        int i = 0;
                        foreach (UserDefineArticleDTO dto in list)
                        {
                            //必须要先创建分类
                            if (i == 0 && dictdto.StructType.Name == "分类")
                            {
                                // Only the first record of a "分类" dictionary is inspected, so all
                                // its records are taken to share one class article. That record's
                                // class field supplies AliName, and if it has none, AliName is
                                // read on null and throws.
                                DTO class_dto = dto.GetFieldValue("class") as DTO;
                                StructRemoteServicePara keyPara2 = new StructRemoteServicePara();
                                keyPara2.Key = "UserDefineArticle" + class_dto.AliName;
                                keyPara2.Caption = "自定义档案";
                                keyPara2.typeOfInterface = typeof(IUserDefineArticleService);
                                keyPara2.methodName = "SearchPage";
                                keyPara2.methodArgs = new object[] { class_dto.AliName, "1=1", string.Empty };
                                //关联自定义档案的任务创建一个迭代
                                this.AddTasksPara(keyPara2);
                            }
                            i++;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Items are created in list order. Because Sync catches per item, one failure does not
        /// stop the rest.
        /// </summary>
        public void Sync(string articlename, IList<DTO> list)
        {
            foreach (DTO dto in list)
            {
                this.Sync(articlename, dto);
            }
        }

        /// <summary>
        /// The article name selects the target table. Any exception from Create is counted and
        /// logged through WriteErrLog and is not rethrown.
        /// </summary>
        public void Sync(string articlename, DTO dto)
        {
            try
            {
                ServiceFactory.getService<IUserDefineArticleService>().Create(articlename, dto);
                this.syncSucessCount++;
            }
            catch (Exception ex)
            {
                this.syncFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
            }
        }

        /// <summary>
        /// Appends each failed code to syncNoSucess_Codes, comma-separated. For example, after
        /// failures for "A01" and then "B02" it holds "A01,B02", which Synced() later reports.
        /// </summary>
        private void WriteErrLog(DTO dto, string errmsg)
        {
            StringBuilder logContent = new StringBuilder();
            logContent.Append("自定义档案").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(System.Environment.NewLine + "错误原因：" + errmsg);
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

        /// <summary>
        /// Same as the List overload of SyncReferDto, but accepts any DTO element without casting
        /// to UserDefineArticleDTO.
        /// </summary>
        public Dictionary<string, DTO> SyncReferDtoList(string articlename, string articleclassname, List<DTO> list)
        {
            Dictionary<string, DTO> result = new Dictionary<string, DTO>();
            foreach (DTO dto in list)
            {
                //这里同步关联数据，主要是为下面的分类做准备
                result.Add(dto.ID.ToString(), SyncReferDto(articlename, articleclassname, dto));
            }
            return result;
        }


        #region 接收方，同步
        /// <summary>
        /// 没有考虑重名会导致下载失败
        /// </summary>
        public override void Sync()
        {
            // Holds the class article name from the most recent "分类" dictionary. It is not reset
            // between dictionaries and is passed to SetDTO for every item.
            string classname = string.Empty;
            // Replaces the dictionary list with the downloaded one, read under the key queued by
            // SyncUserDefineArticleDict.
            sourcealllistdict = this.GetDownLoadData("UserDefineArticleDict") as IList;
            if (sourcealllistdict != null && sourcealllistdict.Count > 0)
            {
                foreach (UserDefineArticleDictDTO dictdto in sourcealllistdict)
                {
                    // A dictionary is processed only when a local dictionary with the same code
                    // exists and has the same structure type enum; all others are skipped.
                    UserDefineArticleDictDTO originalDto = FindAccountDTO("code ='" + this.covertstr(dictdto.Code) + "'");
                    if (originalDto != null && dictdto.StructType.EnumId == originalDto.StructType.EnumId)
                    {
                        // Reads back the records downloaded under the key the constructor queued
                        // for this dictionary.
                        IList list = this.GetDownLoadData("UserDefineArticle" + dictdto.Name) as IList;
                        if (list != null && list.Count > 0)
                        {
                            int i = 0;
                            foreach (UserDefineArticleDTO dto in list)
                            {
                                if (i == 0 && dictdto.StructType.Name == "分类")
                                {
                                    // Class records are created before any item of this
                                    // dictionary, so that SetDTO can find the local class by code
                                    // when linking the items.
                                    DTO class_dto = dto.GetFieldValue("class") as DTO;
                                    IList listinitclass = this.GetDownLoadData("UserDefineArticle" + class_dto.AliName) as IList;
                                    classname = class_dto.AliName;
                                    if (listinitclass != null && listinitclass.Count > 0)
                                    {
                                        foreach (UserDefineArticleDTO classdto in listinitclass)
                                        {
                                            // Class records are mapped with an empty class article
                                            // name, since they point to no further class.
                                            DTO newdto = SetDTO(class_dto.AliName, string.Empty, classdto);
                                            if (newdto.Status == DTOStatus.Add)
                                            {
                                                this.Sync(class_dto.AliName, newdto);
                                            }
                                        }
                                    }

                                }
                                i++;
                                // Every item, including the first, is mapped with the current
                                // class article name and created only when it is new.
                                DTO newdto2 = SetDTO(dictdto.Name, classname, dto);
                                if (newdto2 != null && newdto2.Status == DTOStatus.Add)
                                {
                                    this.Sync(dictdto.Name, newdto2);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The total is successes plus failures. For example, 10 successes and 2 failures log a
        /// total of 12 with 10 succeeded, followed by the failed codes. The summary is written at
        /// Warning level in every case.
        /// </summary>
        public override void Synced()
        {
            StringBuilder logContent = new StringBuilder();
            logContent.Append(" 同步自定义档案成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条自定义档案").Append("， 同步成功" + this.syncSucessCount.ToString() + "条自定义档案");
            //有不成功的编号
            if (this.syncNoSucess_Codes.Length > 0)
            {
                logContent.Append("，没有成功的自定义档案编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            Logs.WriteLog(logContent.ToString(), LogLevel.Warning);
        }

        /// <summary>
        /// 设置dto
        /// </summary>
        /// <returns></returns>
        public DTO SetDTO(string articlename, string classarticlename, DTO uddDto)
        {
            // Returns either a new record with Add status, or a clone of the existing local row
            // with the same code.
            bool syncSucess = true;
            DTO originaldto = new DTO();


            // Checks for an existing code in the table from ArticleTableName; for example, article
            // "Color" queries "[eap_Color]".
            bool hasSameCode = DBNewOperate.IsTableHasData("select * from " + ArticleTableName(articlename) + " where code ='" + this.covertstr(uddDto.Code) + "'");
            if (hasSameCode)
            {
                syncSucess = false;
            }
            if (syncSucess)
            {

                // The copied class field still refers to the source side's class, so it is
                // replaced below by the local class found through its code.
                originaldto.Code = uddDto.Code;
                originaldto.Name = uddDto.Name;
                originaldto.CopyDynamicPropsFromDto(uddDto);
                DTO class_dto = originaldto.GetFieldValue("class") as DTO;
                DTO original_class_dto = new DTO();
                if (class_dto != null)
                {
                    //先查询注册表为code的那一栏
                    IList listNewinfo = service.SearchPage(classarticlename, "code='" + this.covertstr(class_dto.Code) + "'", string.Empty) as IList;
                    // The last matching local class row is kept. With no match, the blank DTO
                    // created above is used instead.
                    foreach (DTO dictdto in listNewinfo)
                    {
                        original_class_dto = (DTO)dictdto.Clone();
                    }

                    // Whichever of the fields idclass, class_id and class are present are
                    // rewritten to the local class ID or DTO.
                    if (originaldto.GetFieldValue("idclass") != null)
                    {
                        originaldto.SetFieldValue("idclass", original_class_dto.ID.ToString());
                    }
                    if (originaldto.GetFieldValue("class_id") != null)
                    {
                        originaldto.SetFieldValue("class_id", original_class_dto.ID.ToString());
                    }
                    if (originaldto.GetFieldValue("class") != null)
                    {
                        originaldto.SetFieldValue("class", original_class_dto);
                    }
                }
                // Add status tells the callers to create this record.
                originaldto.Status = DTOStatus.Add;
            }
            else
            {
                // Reached only when the code already exists, so the lookup below always runs. The
                // last matching row is cloned and keeps its loaded status.
                IList listNewinfo = null;
                if (hasSameCode)
                {
                    //先查询注册表为code的那一栏
                    listNewinfo = service.SearchPage(articlename, "code='" + this.covertstr(uddDto.Code) + "'", string.Empty) as IList;
                }
                foreach (DTO dictdto in listNewinfo)
                {
                    originaldto = (DTO)dictdto.Clone();
                }

            }
            return originaldto;
        }


        /// <summary>
        /// 设置dto
        /// </summary>
        /// <returns></returns>
        public UserDefineArticleDTO oldSetDTO(string articlename, UserDefineArticleDTO uddDto)
        {
            // Clones the source and checks both its code and its name in the article table. With
            // handlerCode at 1 and codeDefaultOverWrite false, a code match returns the local
            // record, and a name match without a code match throws.
            UserDefineArticleDTO forsaveDto = (UserDefineArticleDTO)uddDto.Clone();
            bool hasSameCode = DBNewOperate.IsTableHasData("select * from " + ArticleTableName(articlename) + " where code ='" + this.covertstr(uddDto.Code) + "'");
            bool hasSameName = DBNewOperate.IsTableHasData("select * from " + ArticleTableName(articlename) + " where name ='" + this.covertstr(uddDto.Name) + "'");
            //1:导入时遇到重名，不覆盖
            int handlerCode = 1;
            bool codeDefaultOverWrite = false;
            bool syncSucess = true;
            string code = forsaveDto.Code;
            string name = forsaveDto.Name;
            if (handlerCode == 1)
            {
                if (hasSameCode)
                {
                    syncSucess = false;
                }
                if (!codeDefaultOverWrite)
                {
                    if (syncSucess && hasSameName)
                    {
                        throw new Exception("在转换计量单位时：发现重名的名称" + uddDto.Name + string.Empty);
                    }
                }
                else
                {
                    if (syncSucess && hasSameName)
                    {
                        name = uddDto.Name + "1";
                    }
                }
            }
            else
            {
                if (hasSameName)
                {
                    syncSucess = false;
                }
                if (!codeDefaultOverWrite)
                {
                    if (syncSucess && hasSameCode)
                    {
                        throw new Exception("在转换计量单位时：发现重名的编码" + uddDto.Code + string.Empty);
                    }
                }
                else
                {
                    if (syncSucess && hasSameCode)
                    {
                        code = uddDto.Code;
                    }
                }
            }

            if (syncSucess)
            {
                forsaveDto.Code = code;
                forsaveDto.Name = name;
                if (forsaveDto.GetFieldValue("idclass") != null)
                {
                    // idclass is expected to hold a DTO here and is replaced by that DTO's ID
                    // string.
                    forsaveDto.SetFieldValue("idclass", ((DTO)forsaveDto.GetFieldValue("idclass")).ID.ToString());
                }
                forsaveDto.Status = DTOStatus.Add;
            }
            else
            {
                //先查询注册表为code的那一栏
                IList listNewinfo = service.SearchPage(articlename, "Code ='" + this.covertstr(uddDto.Code) + "'", string.Empty) as IList;
                foreach (UserDefineArticleDTO dictdto in listNewinfo)
                {
                    forsaveDto = (UserDefineArticleDTO)dictdto.Clone();
                }
            }
            return forsaveDto;
        }

        #endregion

        #region 存储仓库设计
        /// <summary>
        /// Builds a bracketed table name with an "eap_" prefix and doubles any "]". A null name
        /// gives "[eap_]".
        /// </summary>
        private static string ArticleTableName(string articlename)
        {
            return "[eap_" + (articlename ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Returns a clone of the last dictionary entry matching the filter, or null when none
        /// match.
        /// </summary>
        private UserDefineArticleDictDTO FindAccountDTO(string whereoql)
        {
            IUserDefineArticleDictService service = ServiceFactory.getService<IUserDefineArticleDictService>();
            UserDefineArticleDictDTO accountdto = null;
            foreach (UserDefineArticleDictDTO dictdto in service.FindListForSet(whereoql))
            {
                accountdto = (UserDefineArticleDictDTO)dictdto.Clone();
            }
            return accountdto;
        }
        #endregion
    }
}
