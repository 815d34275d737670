/*
 * Copies persons from a downloaded source set into the target account through IPersonService. The
 * constructor that takes a manager registers the instance and describes a FindList download under
 * key "Person", filtered to marketing organ '1' or none, which GetSourceList reads back. Sync()
 * runs every source person through SetDTO, gathers the ones marked New in targetlist, and then
 * creates them in one pass. SyncReferDto resolves a single person by code for a caller and creates
 * it on demand. A department referenced by a new person is resolved through SyncDepartment before
 * the person is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Interface;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncPerson : SyncBase
    {
        /// <summary>
        /// Source persons, filled lazily by SyncReferDto or reloaded by Sync().
        /// </summary>
        private IList sourcealllist;
        /// <summary>
        /// New persons collected by Sync() before creation. Because it is a field, its contents
        /// remain after a run.
        /// </summary>
        private IList<PersonDTO> targetlist = new List<PersonDTO>();
        public IPersonService service = ServiceFactory.getService<IPersonService>();

        public SyncPerson() { ModelName = "基础档案-人员"; }

        public SyncPerson(SyncManager manager)
        {
            manager.syncList.Add(this);
            // FindList on IPersonService with an empty first argument and a filter keeping persons
            // of marketing organ '1' or with none.
            StructRemoteServicePara _para = new StructRemoteServicePara();
            _para.Key = "Person";
            _para.typeOfInterface = typeof(IPersonService);
            _para.methodName = "FindList";
            _para.Caption = "基础档案-人员";
            _para.methodArgs = new object[2];
            _para.methodArgs[0] = string.Empty;
            _para.methodArgs[1] = "idMarketingOrgan='1' or idMarketingOrgan is null";
            AddTasksPara(_para);
            ModelName = "基础档案-人员";
        }

        public IList GetSourceList(string strWhere)
        {
            // The as cast yields null when the data stored under "Person" is not a list.
            return (GetDownLoadData("Person") as IList);
        }

        public PersonDTO SetDTO(PersonDTO perDto)
        {
            // The clone keeps the cached source entry unchanged. Whether the person exists in
            // AA_Person is decided by code only.
            PersonDTO perDtoNew = (PersonDTO)perDto.Clone();
            bool isExistDt = DBNewOperate.IsTableHasData("select top 1 1  from AA_Person where code ='" + covertstr(perDto.Code) + "'");
            bool isUpdate = true;

            string Code = perDtoNew.Code;
            string Name = perDtoNew.Name;
            bool IsMultiMarketing = false;
            // Multi-marketing mode is on only when the APP option is exactly "1".
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                IsMultiMarketing = true;
            }
            else
            {
                IsMultiMarketing = false;
            }

            // In multi-marketing mode, a person belonging to an organ other than "1" is dropped
            // with null.
            if (IsMultiMarketing && perDtoNew.IdMarketingOrgan != null && perDtoNew.IdMarketingOrgan.ToString() != "1")
            {
                return null;
            }

            if (isExistDt)
            {
                isUpdate = false;
            }
            if (isUpdate)
            {
                perDtoNew.Code = Code;
                perDtoNew.Name = Name;

                // Position is cleared, so a new person never carries a position reference over
                // from the source.
                perDtoNew.Position = null;

                // A referenced department is resolved through a new SyncDepartment that shares
                // this instance's syncConfigInfo. Its result supplies both the Department object
                // and Iddepartment.
                if (perDto.Department != null)
                {
                    DepartmentDTO d = new SyncDepartment() { syncConfigInfo = this.syncConfigInfo }.SyncReferDto(perDto.Department);
                    perDtoNew.Department = d;
                    perDtoNew.Iddepartment = d.ID;
                }

                // The marketing organ follows the target: cleared when multi-marketing is off, set
                // to "1" when it is on.
                if (!IsMultiMarketing)
                {
                    perDtoNew.IdMarketingOrgan = null;
                    perDtoNew.MarketingOrgan = null;
                }
                else
                {
                    perDtoNew.IdMarketingOrgan = "1";
                }


                // New is the status that makes SyncReferDto create the person and makes Sync() add
                // it to targetlist.
                perDtoNew.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                perDtoNew.Disabled = false;
            }
            else
            {
                IList list = null;
                if (isExistDt)
                {
                    // Existing person: the target record found by code replaces the copy, and the
                    // last row wins if several come back.
                    list = service.FindList("*", "Code ='" + covertstr(perDto.Code) + "'");
                }
                foreach (object prdObj in list)
                {
                    perDtoNew = (PersonDTO)((PersonDTO)prdObj).Clone();
                }
            }
            return perDtoNew;
        }

        /// <summary>
        /// 同步一个类型的数据
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<PersonDTO> list)
        {
            foreach (PersonDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// 同步单个DTO
        /// </summary>
        /// <param name="dto"></param>
        public PersonDTO Sync(PersonDTO dto)
        {
            try
            {
                // On success the same dto is returned. On any exception, the counters on this
                // instance and on Logs grow, the code joins the comma-separated failed list, and
                // null is returned so callers can tell the create failed.
                service.Create(dto);
                syncSucessCount++;
                Logs.PerSucCount++;
            }
            catch (System.Exception ex)
            {
                syncFailCount++;
                Logs.PerFailCount++;
                StringBuilder sb = new StringBuilder();
                sb.Append("人员")
                  .Append("；编号：" + dto.Code)
                  .Append("；名称：" + dto.Name)
                  .AppendLine(System.Environment.NewLine + "错误原因：" + Logs.HandleException(ex));

                if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
                {
                    syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(sb.ToString());
                dto = null;
            }
           return dto;
        }

        public Dictionary<string, PersonDTO> SyncReferDto(List<PersonDTO> list)
        {
            // Keys are the source IDs as strings. A value is null when the code is missing from
            // the source or its create failed. Dictionary.Add throws if two entries share an ID.
            Dictionary<string, PersonDTO> dict = new Dictionary<string, PersonDTO>();

            foreach (PersonDTO thePersonDTO in list)
            {
                dict.Add(thePersonDTO.ID.ToString(), SyncReferDto(thePersonDTO));
            }

            return dict;
        }

        public PersonDTO SyncReferDto(PersonDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }

            bool IsFind = false;
            //首先去当前集合里取得当前ID的实体
            foreach (PersonDTO thePersonDTO in sourcealllist)
            {
                // Matches by exact Code, not ID; the source copy replaces the caller's dto so
                // SetDTO sees the full record. Example: a reference with Code "P001" that exists
                // in the source is cloned, prepared, and created if the target lacks it.
                if (dto.Code == thePersonDTO.Code)
                {
                    dto = (PersonDTO)thePersonDTO.Clone();
                    IsFind = true;
                    break;
                }
            }

            if (!IsFind)
            {
                return null;
            }

            PersonDTO partDto = SetDTO(dto);
            if (partDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
            {
                partDto = Sync(partDto);
            }

            // The person is marked Unchanged only after a successful create or when it already
            // existed; a failed create leaves null.
            if (partDto != null)
            {
                partDto.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            }
            return partDto;
        }
      
        public override void Sync()
        {
            // Range AARange.所有 skips this step entirely.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.所有)
            {
                return;
            }
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null)
            {
                if (sourcealllist.Count > 0)
                {
                    foreach (PersonDTO dto in sourcealllist)
                    {
                        PersonDTO perDto = SetDTO(dto);
                        if (perDto != null)
                        {
                            if (perDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                            {
                                // Persons are gathered first and created afterwards, in source
                                // order.
                                targetlist.Add(perDto);
                            }
                        }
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

        public override void Synced()
        {
            // The summary is logged only for range AARange.仅基础档案, and its total is successes plus
            // failures.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.仅基础档案)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步人员成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条人员")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条人员");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的人员编号分别为： " + syncNoSucess_Codes.ToString());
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
            // Built from the Logs person counters, while the failed codes come from this instance.
            sb.Append(" 同步人员成功，总共" + (Logs.PerSucCount + Logs.PerFailCount).ToString() + "条人员")
                .Append("， 同步成功" + Logs.PerSucCount.ToString() + "条人员");
            if (syncNoSucess_Codes.Length > 0)
            {
                sb.Append("，没有成功的人员编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return sb.ToString();
        }
    }
}
