/*
 * Copies settlement styles downloaded from a source into the target account, creating only those
 * whose code is not yet in the AA_SettleStyle table. The SyncManager constructor registers the
 * instance and a download task under the key "SettleStyle". Unlike the other record types, Sync()
 * first collects every new record in targetlist and creates the whole batch after the loop. SetDTO
 * resolves the linked bank account through a separate SyncBankAccount instance and the
 * parent-style lookup through SyncReferDto. sourcealllist is shared and loaded lazily when
 * SyncReferDto runs first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using System.Collections;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncSettleStyle : SyncBase
    {
        /// <summary>
        /// Downloaded source records, filled by Sync() or on first use by SyncReferDto through
        /// GetSourceList.
        /// </summary>
        IList sourcealllist;

        ISettleStyleService service = Ufida.T.EAP.Aop.ServiceFactory.getService<ISettleStyleService>();

        /// <summary>
        /// Collects the new records found in Sync() so they can be created together after the loop.
        /// </summary>
        IList<SettleStyleDTO> targetlist = new List<SettleStyleDTO>();
        public SyncSettleStyle()
        {
            this.ModelName = "结算方式";
        }

        /// <summary>
        /// Returns the list downloaded under "SettleStyle", or null when that data is not an IList.
        /// </summary>
        public IList GetSourceList(string  strWhere)
        {
            return GetDownLoadData("SettleStyle") as IList; 
        }
        /// <summary>
        /// Maps each input ID string to its resolved DTO; a repeated ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, SettleStyleDTO> SyncReferDto(List<SettleStyleDTO> list)
        {
            Dictionary<string, SettleStyleDTO> dic = new Dictionary<string, SettleStyleDTO>();
            foreach (SettleStyleDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return dic;
        }

        /// <summary>
        /// Swaps the passed DTO for a clone of the source record with the same ID, compared as
        /// upper-cased strings. It reshapes that clone with SetDTO and creates it at once if new,
        /// then marks it Unchanged for the caller.
        /// </summary>
        public SettleStyleDTO SyncReferDto(SettleStyleDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }

            foreach (SettleStyleDTO item in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as SettleStyleDTO;
                    break;
                }
            }
            SettleStyleDTO newdto = SetDTO(dto);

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
        public SyncSettleStyle(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "结算方式";

            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "SettleStyle";
            para.Caption = "结算方式";
            para.typeOfInterface = typeof(ISettleStyleService);
            para.methodName = "FindList";
            // An empty first argument and the always-true filter "1=1", so the download covers
            // every settlement style.
            para.methodArgs = new object[] { string.Empty, "1=1" };
            AddTasksPara(para);
        }

        public void Sync(IList<SettleStyleDTO> list)
        {
            foreach (SettleStyleDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary> 
        /// 真正的同步操作
        /// </summary>
        /// <param name="dto">要同步的数据</param>
        public void Sync(SettleStyleDTO dto)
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
                sb.Append("结算方式")
                .Append("；编号：").Append(dto.Code)
                .Append("；名称：").Append(dto.Name)
                .AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                // Failed codes join with commas; "01" then "02" give "01,02".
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

        public Dictionary<string, SettleStyleDTO> SyncReferDtoList(List<SettleStyleDTO> list)
        {
            Dictionary<string, SettleStyleDTO> dic = new Dictionary<string, SettleStyleDTO>();
            foreach (SettleStyleDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dic;
        }
        /// <summary>
        /// Returns early for the VoucherWithOutBasAccount range; otherwise every downloaded record
        /// is reshaped.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.VoucherWithOutBasAccount)
            {
                return;
            }
            sourcealllist = GetDownLoadData("SettleStyle") as IList;
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (SettleStyleDTO dto in sourcealllist)
                {
                    SettleStyleDTO newDto = SetDTO(dto);
                    if (newDto != null && newDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        // Records are only queued here, and none is created until the loop ends.
                        // The code check in SetDTO therefore reflects the table as it stood before
                        // this pass.
                        targetlist.Add(newDto);
                    }

                }
            }
            // Runs even when the download was empty, in which case targetlist holds only what was
            // queued earlier on this instance.
            if (targetlist != null && targetlist.Count > 0)
            {
                this.Sync(targetlist);
            }
        }
        /// <summary>
        /// Writes the summary only when the range is OnlyBasAccount.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.OnlyBasAccount)
            {

                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步结算方式成功，总共" + (syncSucessCount + syncFailCount) + "条结算方式")
                .Append("， 同步成功" + syncSucessCount + "条结算方式");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的结算方式编号分别为： " + syncNoSucess_Codes);
                }


                Logs.WriteLog(sb.ToString(), LogLevel.journaling);
            }
        }
        /// <summary>
        /// Same summary as Synced from the instance counters, for any range. For example, 4
        /// successes and 1 failure report a total of 5.
        /// </summary>
        public string GetLogString()
        {
            string rell = string.Empty;
            StringBuilder sb = new StringBuilder();
                sb.Append(" 同步结算方式成功，总共" + (syncSucessCount + syncFailCount) + "条结算方式")
        .Append("， 同步成功" + syncSucessCount + "条结算方式");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的结算方式编号分别为： " + syncNoSucess_Codes);
                }
            return sb.ToString();
        }



        /// <summary>
        /// 把源服务器端的dto整形成目标服务器端的dto
        /// </summary>
        /// <param name="ssDto">来自源服务器端的dto</param>
        /// <returns>整形后的dto</returns>
        public SettleStyleDTO SetDTO(SettleStyleDTO ssDto)
        {
            SettleStyleDTO dto = ssDto.Clone() as SettleStyleDTO;

            bool isResult = DBNewOperate.IsTableHasData("select * from AA_SettleStyle where code ='" + covertstr(ssDto.Code) + "'");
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
                dto.Name =tempname;
                // A fresh SyncBankAccount is built for each new settlement style and given this
                // instance's syncConfigInfo.
                var tSyncBankAccount = new SyncBankAccount();
                tSyncBankAccount.syncConfigInfo = this.syncConfigInfo;
                if (dto.BankAccount != null)
                {
                    // Returns the target-side bank account, which may first be created in the
                    // target account.
                    var newBankAccountDTO = tSyncBankAccount.SyncReferDto(dto.BankAccount);
                    dto.BankAccount = newBankAccountDTO;
                    if (dto.BankAccount != null)
                    {
                        // IdbankAccount is copied from the resolved account only when one came
                        // back.
                        dto.IdbankAccount = newBankAccountDTO.ID;
                    }
                }
                dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            }
            else
            {
                IList list = null;
                if (isResult)
                    list = service.FindList("*", "Code ='" + covertstr(ssDto.Code) + "'");
                // If several rows share the code, the last one is kept.
                foreach (SettleStyleDTO temp in list)
                {
                    dto = temp.Clone() as SettleStyleDTO;
                }
            }
            return dto;
        }
    }
}
