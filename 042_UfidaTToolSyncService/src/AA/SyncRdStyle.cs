/*
 * Copies receive/dispatch categories downloaded from a source into the target account, creating
 * only those whose code is not yet in the AA_RDStyle table. The SyncManager constructor registers
 * the instance and a download task under the key "RdStyle". Sync() reshapes each downloaded record
 * through SetDTO and creates the new ones at once through Sync(dto). SetDTO resolves the Parent
 * reference by calling SyncReferDto, which creates a missing parent before returning it.
 * sourcealllist is shared and loaded lazily when SyncReferDto runs first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.AA.DTO;
using Ufida.T.Tool.Sync.DTO;
using System.Collections;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncRdStyle : SyncBase
    {
        /// <summary>
        /// Downloaded source records, filled by Sync() or on first use by SyncReferDto.
        /// </summary>
        IList sourcealllist;

        IRdStyleService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IRdStyleService>();

        IList<RdStyleDTO> targetlist = new List<RdStyleDTO>();
        /// <summary>
        /// Sets only the model name; it registers nothing and adds no download task.
        /// </summary>
        public SyncRdStyle()
        {
            this.ModelName = "出入库类别";
        }

        /// <summary>
        /// Maps each input ID string to its resolved DTO; Dictionary.Add throws on a repeated ID.
        /// </summary>
        public Dictionary<string, RdStyleDTO> SyncReferDto(List<RdStyleDTO> list)
        {
            Dictionary<string, RdStyleDTO> dic = new Dictionary<string, RdStyleDTO>();
            foreach (RdStyleDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return dic;
        }

        /// <summary>
        /// Replaces the passed DTO with a clone of the matching source record, compared by ID
        /// ignoring case, and reshapes it with SetDTO. If new, it is created immediately. The
        /// result is marked Unchanged before it is returned.
        /// </summary>
        public RdStyleDTO SyncReferDto(RdStyleDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetDownLoadData("RdStyle") as IList;
            }

            foreach (RdStyleDTO item in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as RdStyleDTO;
                    break;
                }
            }
            RdStyleDTO newdto = SetDTO(dto);

            if (newdto != null)
            {
                if (newdto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    this.Sync(newdto);
                }
                newdto.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            }

            return newdto;

        }


        /// <summary>
        /// 创建新实例，并注册要同步的内容
        /// </summary>
        /// <param name="manager">同步服务管理器</param>
        public SyncRdStyle(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "出入库类别";

            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "RdStyle";
            para.Caption = "出入库类别";
            para.typeOfInterface = typeof(IRdStyleService);
            para.methodName = "FindList";
            // An empty first argument and the filter "1=1" request every record.
            para.methodArgs = new object[] { string.Empty, "1=1" };
            AddTasksPara(para);
        }

        public void Sync(IList<RdStyleDTO> list)
        {
            foreach (RdStyleDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary> 
        /// 真正的同步操作
        /// </summary>
        /// <param name="dto">要同步的数据</param>
        public void Sync(RdStyleDTO dto)
        {
            try
            {
                this.service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                syncFailCount++;
                StringBuilder sb = new StringBuilder();
                sb.Append("收发类别")
                .Append("；编号：").Append(dto.Code)
                .Append("；名称：").Append(dto.Name)
                .AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                // Builds the comma-separated failure list; failures "101" and "102" give
                // "101,102".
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
        public Dictionary<string, RdStyleDTO> SyncReferDtoList(List<RdStyleDTO> list)
        {
            Dictionary<string, RdStyleDTO> dic = new Dictionary<string, RdStyleDTO>();
            foreach (RdStyleDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dic;
        }
        /// <summary>
        /// Returns at once when the range is VoucherWithOutBasAccount; otherwise every record is
        /// handled.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.VoucherWithOutBasAccount)
            {
                return;
            }
            sourcealllist = GetDownLoadData("RdStyle") as IList;
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (RdStyleDTO dto in sourcealllist)
                {
                    RdStyleDTO newDto = SetDTO(dto);
                    // The result of SetDTO is used here without a null check.
                    if (newDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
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
        /// The summary is logged only for the OnlyBasAccount range.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.OnlyBasAccount)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步收发类别成功，总共" + (syncSucessCount + syncFailCount) + "条收发类别")
                .Append("， 同步成功" + syncSucessCount + "条收发类别");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的收发类别编号分别为： " + syncNoSucess_Codes);
                }
                Logs.WriteLog(sb.ToString(), LogLevel.journaling);
            }
        }
        /// <summary>
        /// Builds the same summary as Synced from the instance counters, whatever the range. For
        /// example, 5 successes and 2 failures give a total of 7.
        /// </summary>
        public string GetLogString()
        {
            string rell = string.Empty;
            StringBuilder sb = new StringBuilder();
                sb.Append(" 同步收发类别成功，总共" + (syncSucessCount + syncFailCount) + "条收发类别")
        .Append("， 同步成功" + syncSucessCount + "条收发类别");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的收发类别编号分别为： " + syncNoSucess_Codes);
                }
            return sb.ToString();
        }



        /// <summary>
        /// 把源服务器端的dto整形成目标服务器端的dto
        /// </summary>
        /// <param name="rdDto">来自源服务器端的dto</param>
        /// <returns>整形后的dto</returns>
        public RdStyleDTO SetDTO(RdStyleDTO rdDto)
        {
            RdStyleDTO dto = rdDto.Clone() as RdStyleDTO;

            bool isResult = DBNewOperate.IsTableHasData("select * from AA_RDStyle where code ='" + covertstr(rdDto.Code) + "'");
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
                dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                // Resolution follows the Parent object, not an ID field. SyncReferDto may create
                // the parent, so the parent is created before this record.
                RdStyleDTO newDto = dto.Parent != null ? SyncReferDto(dto.Parent) : null;
                dto.Parent = newDto;
                if (dto.Parent != null)
                {
                    // Idparent takes the parent's target-side ID, which may differ from the source
                    // ID.
                    dto.Idparent = newDto.ID;
                }
                // New records are always written as enabled, whatever Disabled was in the source.
                dto.Disabled = false;
            }
            else
            {
                IList list = null;
                if (isResult)
                    list = service.FindList("*", "Code ='" + covertstr(rdDto.Code) + "'");
                // When several rows share the code, the last one wins.
                foreach (RdStyleDTO temp in list)
                {
                    dto = temp.Clone() as RdStyleDTO;
                }
            }
            return dto;
        }
    }
}
