/*
 * Synchronizes currencies and their exchange rates from a downloaded source into the target,
 * creating currencies whose code is missing and updating existing ones whose rate type or rates
 * differ. The constructor that takes a manager registers the instance and queues a FindList
 * download; GetSourceList reads the downloaded data and ignores its strWhere argument. Sync() runs
 * every source currency through SetDTO, records each result in targetlist, and hands it to
 * Sync(dto), which creates or updates by status. Reference lookups reuse the cached source list
 * the same way and reset status to Unchanged afterwards. Synced and GetLogString build the same
 * summary from targetlist and the success count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Domains;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncCurrency : SyncBase
    {
        ICurrencyService service = ServiceFactory.getService<ICurrencyService>();
        IList sourcealllist;
        /// <summary>
        /// 目标账套的币种列表
        /// </summary>
        IList<CurrencyDTO> targetlist = new List<CurrencyDTO>();

        public SyncCurrency()
        {
            this.ModelName = "收付结算设置-币种";
        }

        /// <summary>
        /// Fetches through the generic GetDownLoadData with the method name "FindList"; strWhere
        /// plays no part in the result.
        /// </summary>
        public IList GetSourceList(string strWhere)
        {
            return this.GetDownLoadData<ICurrencyService>("FindList") as IList;
        }

        public Dictionary<string, CurrencyDTO> SyncReferDto(List<CurrencyDTO> list)
        {
            Dictionary<string, CurrencyDTO> dictResult = new Dictionary<string, CurrencyDTO>();
            foreach (CurrencyDTO dto in list)
            {
                dictResult.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dictResult;
        }
        /// <summary>
        /// 同步参照的外币
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public CurrencyDTO SyncReferDto(CurrencyDTO dto)
        {
            if (this.sourcealllist == null)
            {
                sourcealllist = GetSourceList( "1=1");
            }
            foreach (CurrencyDTO ssDto in sourcealllist)
            {
                // IDs are compared as upper-cased strings; with no match the caller's dto is
                // passed to SetDTO as given.
                if (dto.ID.ToString().ToUpper() == ssDto.ID.ToString().ToUpper())
                {
                    dto = (CurrencyDTO)ssDto.Clone();
                    break;
                }
            }
            CurrencyDTO syncDto = SetDTO(dto);
            if (syncDto != null)
            {
                // Unlike cash-flow classes, Updated entries are written too, so a reference lookup
                // can change an existing target currency.
                if (syncDto.Status == DTOStatus.New || syncDto.Status == DTOStatus.Updated)
                {
                    this.Sync(syncDto);
                }
                syncDto.Status = DTOStatus.Unchanged;
            }
            return syncDto;
        }

        public SyncCurrency(SyncManager manager)
        {
            manager.syncList.Add(this);
            StructRemoteServicePara hostPara = new StructRemoteServicePara();
            hostPara.Key = "ICurrencyService";
            hostPara.typeOfInterface = typeof(ICurrencyService);
            hostPara.methodName = "FindList";
            hostPara.Caption = "收付结算设置-币种";
            hostPara.methodArgs = new object[] { string.Empty, "1=1" };
            this.AddTasksPara(hostPara);
            this.ModelName = "收付结算设置-币种";
        }

        public void Sync(IList<CurrencyDTO> list)
        {
            foreach (CurrencyDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary>
        /// Statuses other than New or Updated make no call and are not counted; a failure is logged
        /// but no failure count is kept.
        /// </summary>
        public void Sync(CurrencyDTO dto)
        {
            try
            {
                ICurrencyService service = ServiceFactory.getService<ICurrencyService>();
                if (dto.Status == DTOStatus.New)
                {
                    service.Create(dto);
                    this.syncSucessCount++;
                }
                else if (dto.Status == DTOStatus.Updated)
                {
                    service.Update(dto);
                    this.syncSucessCount++;
                }
            }
            catch (Exception e)
            {
                WriteErrLog(dto, Logs.HandleException(e));
            }
        }

        private void WriteErrLog(CurrencyDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("外币")
            .Append("；编号：").Append(dto.Code)
            .Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);

            //记录失败的编号
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            //日志记录
            Logs.WriteLog(sb.ToString());
        }

        public Dictionary<string, CurrencyDTO> SyncReferDtoList(List<CurrencyDTO> list)
        {
            Dictionary<string, CurrencyDTO> dictResult = new Dictionary<string, CurrencyDTO>();
            foreach (CurrencyDTO dto in list)
            {
                dictResult.Add(dto.ID.ToString(),this.SyncReferDto(dto));
            }
            return dictResult;
        }

        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.NoSync)
            {
                return;
            }
            // Every non-null result is recorded and passed to Sync(dto), which decides by status
            // whether anything is written.
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (CurrencyDTO dto in sourcealllist)
                {
                    CurrencyDTO syncDto = this.SetDTO(dto);
                    if (syncDto != null)
                    {
                        targetlist.Add(syncDto);
                        this.Sync(syncDto);
                    }
                }
            }
        }

        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Self)
            {
                StringBuilder sb = new StringBuilder();
                // Example: 5 source currencies of which 2 are created, 1 updated and 2 already
                // matching give a total of 5 and a success count of 3.
                sb.Append(" 同步外币成功，总共" + targetlist.Count.ToString() + "条外币")
                .Append("， 同步成功" + syncSucessCount.ToString() + "条外币");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的外币编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.INFO);
            }
        }

        /// <summary>
        /// Builds the same text as Synced without the range check and returns it rather than
        /// logging it.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" 同步外币成功，总共" + targetlist.Count.ToString() + "条外币")
            .Append("， 同步成功" + syncSucessCount.ToString() + "条外币");
            if (syncNoSucess_Codes.Length > 0)
            {
                sb.Append("，没有成功的外币编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// 设置DTO
        /// </summary>
        /// <param name="curDto"></param>
        /// <returns></returns>
        public CurrencyDTO SetDTO(CurrencyDTO curDto)
        {
            Dictionary<string, ExChangeRateDTO> dictrates = new Dictionary<string, ExChangeRateDTO>();
            Dictionary<string, ExChangeRateDTO> dictsyncrat = new Dictionary<string, ExChangeRateDTO>();
            CurrencyDTO dto = (CurrencyDTO)curDto.Clone();
            // Existence is decided by code alone, passed through covertstr before it goes into the
            // query.
            bool hasData = DBNewOperate.IsTableHasData("select * from AA_Currency where code ='" + this.covertstr(curDto.Code) + "'");
            bool isNew = true;
            string tempCode = dto.Code;
            string tempName = dto.Name;
            if (hasData)
            {
                isNew = false;
            }
            if (isNew)
            {
                dto.Code = tempCode;
                dto.Name = tempName;
                dto.Status = DTOStatus.New;
                dto.Disabled = false;
            }
            else
            {
                IList dtoarray = null;
                dto.Disabled = false;
                if (hasData)
                {
                    dtoarray = service.FindList("*", "Code ='" + this.covertstr(curDto.Code) + "'");
                }
                // This runs while dto is still the clone of the source currency, so dictrates
                // holds the source's rates; it must come before dto is replaced by the target copy
                // below.
                foreach (ExChangeRateDTO dtorate in dto.ExChangeRateDTOs)
                {
                    // Key is the date range and style id, such as "R1_3"; Dictionary.Add throws if
                    // two rates share that key.
                    dictrates.Add(dtorate.AccountDateRange + "_" + dtorate.ExChangeRateStyle.Id.ToString(), dtorate);
                }
                foreach (CurrencyDTO ssDto in dtoarray)
                {
                    dto = (CurrencyDTO)ssDto.Clone();
                    // From here dto is the target row; a different rate type is copied from the
                    // source and marks the currency Updated.
                    if (dto.ExChangeRateType != curDto.ExChangeRateType)
                    {
                        dto.ExChangeRateType = curDto.ExChangeRateType;
                        dto.Status = DTOStatus.Updated;
                    }
                }
                foreach (ExChangeRateDTO dtosyncrat in dto.ExChangeRateDTOs)
                {
                    dictsyncrat.Add(dtosyncrat.AccountDateRange + "_" + dtosyncrat.ExChangeRateStyle.Id.ToString(), dtosyncrat);
                }
                // Merge example: source keys "R1_3" and "R2_3", target only "R1_3" at another
                // rate; the target rate takes the source value and is marked Updated, "R2_3" is
                // added as New, and the currency is marked Updated. Rates found only in the target
                // stay as they are.
                foreach (string str in dictrates.Keys)
                {
                    if (dictsyncrat.ContainsKey(str))
                    {
                        if (!dictrates[str].ExchangeRate.Equals(dictsyncrat[str].ExchangeRate))
                        {
                            // A null source rate never overwrites the target value.
                            if (dictrates[str].ExchangeRate != null)
                            {
                                dictsyncrat[str].ExchangeRate = dictrates[str].ExchangeRate;
                                dictsyncrat[str].Status = DTOStatus.Updated;
                                dto.Status = DTOStatus.Updated;
                            }
                        }
                    }
                    else
                    {
                        dictrates[str].Status = DTOStatus.New;
                        dto.Status = DTOStatus.Updated;
                        dto.ExChangeRateDTOs.Add(dictrates[str]);
                    }
                }
            }
            return dto;
        }
    }
}
