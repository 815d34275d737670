/*
 * Copies document-usage records from the source account set into the target through
 * IDocumentsUsageService. The SyncManager constructor queues a FindList download under the key
 * DocumentUsage, and both Sync() and SyncReferDto read the downloaded list through that key.
 * SetDTO checks the target by code and returns either the existing row or a New copy, with no
 * parent handling. Sync() collects every New record in targetlist before creating it, and the
 * summaries count that list as the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface.AA;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncDocumentsUsage : SyncBase
    {
        /// <summary>
        /// Used by SetDTO to reload an existing target row by code.
        /// </summary>
        private IDocumentsUsageService service = ServiceFactory.getService<IDocumentsUsageService>();
        /// <summary>
        /// Records queued for creation by Sync(); its count is the total reported by Synced and
        /// GetLogString.
        /// </summary>
        private IList<DocumentsUsageDTO> targetlist = new List<DocumentsUsageDTO>();
        IList sourcealllist = null;


        public SyncDocumentsUsage()
        {
            ModelName = "票据用途";
        }

        public IList GetSourceList(string strWhere)
        {
            return null;
        }

        /// <summary>
        /// Keyed by incoming ID, so a duplicate ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, DocumentsUsageDTO> SyncReferDto(List<DocumentsUsageDTO> list)
        {
            Dictionary<string, DocumentsUsageDTO> dict = new Dictionary<string, DocumentsUsageDTO>();
            foreach (DocumentsUsageDTO dto in list)
            {
                dict.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dict;
        }

        /// <summary>
        /// Matches on ID compared as upper-case strings; with no match the incoming dto goes to
        /// SetDTO unchanged. The result is returned marked Unchanged whether or not the create
        /// succeeded.
        /// </summary>
        public DocumentsUsageDTO SyncReferDto(DocumentsUsageDTO dto)
        {
            if (sourcealllist == null)
            {
                // The key must equal the task Key queued by the SyncManager constructor.
                sourcealllist = GetDownLoadData("DocumentUsage") as IList;
            }
            foreach (DocumentsUsageDTO sourceDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (DocumentsUsageDTO)sourceDto.Clone();
                    break;
                }
            }

            DocumentsUsageDTO targetDTO = SetDTO(dto);
            {

                if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    Sync(targetDTO);
                }

                targetDTO.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            }
            return targetDTO;
        }

        /// <summary>
        /// Registers with the manager and queues a FindList download for all records under the key
        /// DocumentUsage.
        /// </summary>
        public SyncDocumentsUsage(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "票据用途";
            DTO.StructRemoteServicePara task = new DTO.StructRemoteServicePara();
            task.Key = "DocumentUsage";//票据用途
            task.Caption = "票据用途";
            task.typeOfInterface = typeof(IDocumentsUsageService);
            task.methodName = "FindList";
            task.methodArgs = new object[] { string.Empty, "1=1" };
            AddTasksPara(task);
        }

        /// <summary>
        /// 同步数据源数据列表到
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<DocumentsUsageDTO> list)
        {
            foreach (DocumentsUsageDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// 同步具体数据
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(DocumentsUsageDTO dto)
        {
            try
            {
                IDocumentsUsageService service = ServiceFactory.getService<IDocumentsUsageService>();

                service.Create(dto);
                syncSucessCount++;


            }
            catch (System.Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("票据用途")
                    .Append("；编号：").Append(dto.Code)
                    .Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                // Builds a comma list; after codes 01 and 02 it holds "01,02".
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
        }


        /// <summary>
        /// Same behaviour as SyncReferDto(List).
        /// </summary>
        public Dictionary<string, DocumentsUsageDTO> SyncReferDtoList(List<DocumentsUsageDTO> list)
        {
            Dictionary<string, DocumentsUsageDTO> dict = new Dictionary<string, DocumentsUsageDTO>();
            foreach (DocumentsUsageDTO dto in list)
            {
                dict.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dict;
        }

        /// <summary>
        /// Skipped when the AA range is NONE; otherwise it reloads the source list, replacing the
        /// cache.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.NONE)
            {
                return;
            }

            sourcealllist = GetDownLoadData("DocumentUsage") as IList;
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (DocumentsUsageDTO dto in sourcealllist)
                {
                    DocumentsUsageDTO targetDTO = SetDTO(dto);
                    if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        // Added before the create, so failed records still count in the reported
                        // total.
                        targetlist.Add(targetDTO);
                        Sync(targetDTO);
                    }
                }
            }
        }

        /// <summary>
        /// Reports only for the SELFSETTING range. For example, 5 queued and 4 created reads as a
        /// total of 5 with 4 successful.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.SELFSETTING)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步票据用途成功，总共" + targetlist.Count + "条票据用途")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条票据用途");
                if (syncNoSucess_Codes.Length > 0)
                    sb.Append("，没有成功的票据用途编号分别为： " + syncNoSucess_Codes.ToString());
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }
        }

        /// <summary>
        /// Builds the same summary as Synced, without checking the range.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" 同步票据用途成功，总共" + targetlist.Count + "条票据用途")
                .Append("， 同步成功" + syncSucessCount.ToString() + "条票据用途");
            if (syncNoSucess_Codes.Length > 0)
                sb.Append("，没有成功的票据用途编号分别为： " + syncNoSucess_Codes.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Unlike departments and districts there is no parent or director handling: a new record
        /// keeps its code and name and is marked New.
        /// </summary>
        public DocumentsUsageDTO SetDTO(DocumentsUsageDTO duDto)
        {
            DocumentsUsageDTO dto = (DocumentsUsageDTO)duDto.Clone();
            bool isExits = DBNewOperate.IsTableHasData("select * from AA_DocumentsUsage where code ='" + this.covertstr(duDto.Code) + "'");
            bool isAdd = true;


            ///在页面设置好的编码、名称。
            string settingcode = dto.Code;
            string settingname = dto.Name;

            if (isExits)
            {
                isAdd = false;
            }


            if (isAdd)
            {
                dto.Code = settingcode;
                dto.Name = settingname;
                dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            }
            else
            {
                // Runs only when isExits is true. The last row found wins, and the source copy is
                // returned if none is found.
                IList list = null;
                if (isExits)
                {
                    list = service.FindList("*", "Code ='" + this.covertstr(duDto.Code) + "'");
                }
                foreach (DocumentsUsageDTO dt in list)
                {
                    dto = (DocumentsUsageDTO)dt.Clone();
                }
            }
            return dto;
        }
    }
}
