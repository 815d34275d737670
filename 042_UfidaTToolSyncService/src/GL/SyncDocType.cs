/*
 * Copies voucher types from the source account set into the target one. The manager-based
 * constructor queues a remote FindList download with no filter, and Sync() checks each downloaded
 * type with SetDTO. The New ones are collected into targetlist and then created one by one, with
 * failures counted and logged. SetDTO decides between reuse and creation from a configured DocWord
 * mapping, and otherwise from whether a type with the same name already exists. SyncReferDto
 * resolves single references the same way on demand.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using System.Collections;
using Ufida.T.Tool.Sync.Common;
using System.Text;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Aop;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.GL
{
    /// <summary>
    /// 凭证类别
    /// </summary>
    public class SyncDocType : SyncBase
    {
        public SyncDocType()
        {
            ModelName = "凭证类别";
        }
        /// <summary>
        /// Parses the configured mapping into DocWord pairs. For example, "A|B,C|D" gives A→B and
        /// C→D. Pieces without exactly one '|' are skipped, and a repeated key makes Hashtable.Add
        /// throw.
        /// </summary>
        public Hashtable GetDocTypeDTOFromConfig()
        {
            Hashtable ht = new Hashtable();
            string syncConfig = ContextManager.syncConfigInfo.AA.AADocType;
            if (!string.IsNullOrEmpty(syncConfig))
            {
                string[] sconfigs = syncConfig.Split(',');
                foreach (string s in sconfigs)
                {
                    string[] sconfig = s.Split('|');
                    if (sconfig.Length == 2)
                    {
                        ht.Add(sconfig[0], sconfig[1]);
                    }
                }
            }
            return ht;
        }
        IList sourcealllist;

        /// <summary>
        /// Returns the list fetched by the download task queued in the constructor.
        /// </summary>
        public IList GetSourceList(string strWhere)
        {


            return GetDownLoadData<IDocTypeService>("FindList") as IList;

        }

        IDocTypeService service = ServiceFactory.getService<IDocTypeService>();
        /// <summary>
        /// Collects the New voucher types found by Sync() before they are created.
        /// </summary>
        IList<DocTypeDTO> targetlist = new List<DocTypeDTO>();

        /// <summary>
        /// Maps each input's ID string to its resolved type. Duplicate IDs throw.
        /// </summary>
        public Dictionary<string, DocTypeDTO> SyncReferDto(List<DocTypeDTO> list)
        {
            Dictionary<string, DocTypeDTO> NewRef = new Dictionary<string, DocTypeDTO>();

            foreach (DocTypeDTO dto in list)
            {
                NewRef.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return NewRef;
        }
        IDocTypeService tservice = ServiceFactory.getService<Ufida.T.AA.FI.Interface.IDocTypeService>();
        /// <summary>
        /// Creates the type when SetDTO reports New, then always returns it marked UnChanged, even
        /// if Create threw and was only logged.
        /// </summary>
        public DocTypeDTO SyncReferDto(DocTypeDTO dto)
        {
            DocTypeDTO tdto = SetDTO(dto);
            if (tdto.Status == DTOStatus.New)
            {

                Sync(tdto);
            }

            tdto.Status = DTOStatus.UnChanged;
            return tdto;
        }


        public SyncDocType(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "凭证类别";

            StructRemoteServicePara rspara = new StructRemoteServicePara();
            rspara.Key = "IDocTypeService";
            rspara.Caption = "凭证类别";
            rspara.typeOfInterface = typeof(IDocTypeService);
            rspara.methodName = "FindList";
            rspara.methodArgs = new object[2] { string.Empty, "1=1" };
            this.AddTasksPara(rspara);
            syncManager = manager;
        }
        public void Sync(IList<DocTypeDTO> list)
        {
            foreach (DocTypeDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// Creates a single voucher type. A failure is counted, its code is appended to the
        /// comma-separated failed-code list, and the error is logged; it is not rethrown.
        /// </summary>
        public void Sync(DocTypeDTO dto)
        {
            try
            {
                tservice.Create(dto);
                this.syncSucessCount++;
            }
            catch (System.Exception e)
            {
                StringBuilder sbLog = new StringBuilder();
                syncFailCount++;
                sbLog.Append("凭证类别").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(e));
                if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
                {
                    this.syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    this.syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(sbLog.ToString());
            }
        }

        /// <summary>
        /// Works the same way as SyncReferDto(List).
        /// </summary>
        public Dictionary<string, DocTypeDTO> SyncReferDtoList(List<DocTypeDTO> list)
        {

            Dictionary<string, DocTypeDTO> NewRef = new Dictionary<string, DocTypeDTO>();

            foreach (DocTypeDTO dto in list)
            {
                NewRef.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return NewRef;
        }

        /// <summary>
        /// Stops when the sync range is Null. Otherwise it gathers the types that SetDTO marks New
        /// and creates them as one batch.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Null)
                return;

            sourcealllist = GetSourceList("1=1");

            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (DocTypeDTO dto in sourcealllist)
                {

                    DocTypeDTO tdto = SetDTO(dto);
                    if (tdto.Status == DTOStatus.New)
                    {
                        targetlist.Add(tdto);

                    }
                }
            }
            if (targetlist != null && targetlist.Count > 0)
            {
                Sync(targetlist);
            }

        }

        /// <summary>
        /// Writes the summary only when the range is AllEntry, with total = failures + successes.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.AllEntry)
            {
                StringBuilder sbResult = new StringBuilder();
                sbResult.Append(" 同步凭证类别成功，总共" + (this.syncFailCount + this.syncSucessCount).ToString() + "条凭证类别").Append("， 同步成功" + this.syncSucessCount.ToString() + "条凭证类别");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    sbResult.Append("，没有成功的凭证类别编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sbResult.ToString(), LogLevel.Info);
            }
        }

        public string GetLogString()
        {
            StringBuilder sbResult = new StringBuilder();
            sbResult.Append(" 同步凭证类别成功，总共" + (this.syncFailCount + this.syncSucessCount).ToString() + "条凭证类别").Append("， 同步成功" + this.syncSucessCount.ToString() + "条凭证类别");
            if (this.syncNoSucess_Codes.Length > 0)
            {
                sbResult.Append("，没有成功的凭证类别编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return sbResult.ToString();
        }

        /// <summary>
        /// Looks for the target type that matches the source type. If the source DocWord is mapped
        /// in the configuration, the mapped word is used to find it. If the word is not mapped and
        /// no target type has the same name, the clone is marked New. If a same-named type exists,
        /// the type with the source DocWord is used.
        /// </summary>
        public DocTypeDTO SetDTO(DocTypeDTO unDto)
        {
            DocTypeDTO tdto = (DocTypeDTO)unDto.Clone();
            bool notexist = true;
            string filter = string.Empty;
            Hashtable ht = GetDocTypeDTOFromConfig();
            if (ht.ContainsKey(tdto.DocWord))
            {
                filter = ht[tdto.DocWord].ToString();
                notexist = false;
            }

            bool bname = false;
            if (notexist)
            {
                bname = DBNewOperate.IsTableHasData("select * from AA_DocType where name ='" + (unDto.Name ?? string.Empty).Replace("'", "''") + "'");
                if (!bname)
                {
                    tdto.Status = DTOStatus.New;
                }
                else
                {
                    filter = unDto.DocWord;
                }
            }

            if ((bname || !notexist))
            {
                // Takes a clone of the last type that matches the DocWord. If none matches, the
                // source clone is kept with the status it was cloned with.
                IList ilist = service.FindList("*", "docword ='" + (filter ?? string.Empty).Replace("'", "''") + "'");
                foreach (DocTypeDTO dtoa in ilist)
                {
                    tdto = (DocTypeDTO)dtoa.Clone();
                }
            }
            return tdto;

        }
    }
}
