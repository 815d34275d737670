/*
 * Copies business partners from downloaded source data into the target database, creating only
 * partners whose code is new and that belong to the default marketing organisation ("1") or to
 * none. SetDTO prepares each partner. It reads two target account options, strips fields that are
 * not carried over, and maps partner class, sale department and district to target records through
 * separate SyncPartnerClass, SyncDepartment and SyncDistrict instances that share this object's
 * syncConfigInfo. SetDTO returns null for partners that are skipped, and Sync(dto) returns null
 * for failed creates, so callers check for null at each step. Results are counted both in the
 * instance counters and in the Logs.PartnerSucCount and Logs.PartnerFailCount counters. Synced
 * reports from the instance counters, while GetLogString reports from the Logs counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 描述：同步往来单位
    /// </summary>
    public class SyncPartner : SyncBase
    {
        #region 属性
        /// <summary>
        /// Cached source partners; Sync() always reloads it, and SyncReferDto loads it only while
        /// it is null.
        /// </summary>
        private System.Collections.IList sourcealllist = null;
        public IPartnerService service = ServiceFactory.getService<IPartnerService>();
        #endregion
        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public SyncPartner()
        {
            this.ModelName = "基础档案-往来单位";
        }

        public SyncPartner(SyncManager manager)
        {
            ModelName = "基础档案-往来单位";
            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "IPartnerService";
            para.typeOfInterface = typeof(IPartnerService);
            para.methodName = "FindList";
            // The remote FindList call is queued with divRangeLenth set to 500. Its filter keeps
            // only partners whose idMarketingOrgan is '1' or null.
            para.divRangeLenth = 500;
            para.Caption = "基础档案-往来单位";
            para.methodArgs = new object[2];
            para.methodArgs[0] = string.Empty;
            para.methodArgs[1] = "idMarketingOrgan='1' or idMarketingOrgan is null";
            this.syncManager = manager;            
            this.AddTasksPara(para);           
            manager.syncList.Add(this);
        }

        /// <summary>
        /// 得到往来单位 来源的列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Collections.IList GetSourceList(string strWhere)
        {
            string methodName = "FindList";
            // Returns the data downloaded for the queued FindList call, cast to IList, or null if
            // it is not one.
            return this.GetDownLoadData<IPartnerService>(methodName) as System.Collections.IList;
        }
        /// <summary>
        /// 设置要增加的DTO，主要设置一下一些下级对象
        /// </summary>
        /// <param name="partnerDto"></param>
        /// <returns></returns>
        public PartnerDTO SetDTO(PartnerDTO partnerDto)
        {
            // Clones the input so the cached source entry is not changed by the edits below.
            PartnerDTO partnerdto = (PartnerDTO)partnerDto.Clone();
            // Checks whether a partner with this code already exists in the target; that decides
            // between creating a new partner and reusing the existing one.
            bool hadBakCode = DBNewOperate.IsTableHasData("select top 1 1  from AA_Partner where code ='" + covertstr(partnerDto.Code) + "'");
            bool isNewAdd = true;
            bool ishasPartnerClass = false;
            bool hasMultiMarketing = false;
            //AA—启用往来单位分类方案.取值为1是启用往来单位分类;其他取值都认为不启用
            //APP — 多组织营销.取值为0非多组织营销;取值为1多组织营销

            //保持代码
            string oldcode = partnerdto.Code;
            string oldname = partnerdto.Name;
            IAccountOptionService accountInfo = ServiceFactory.getService<IAccountOptionService>();
            // Both account options are read from the target on every SetDTO call. Only the value
            // "1" switches a feature on; any other value leaves it off.
            if (accountInfo.GetAccountInfo("AA", "IsPartnerClass").Value == "1")
            {
                ishasPartnerClass = true;
            }
            else
            {
                ishasPartnerClass = false;
            }
            if (accountInfo.GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                hasMultiMarketing = true;
            }
            else
            {
                hasMultiMarketing = false;
            }

            //不当默认营销机构的过滤掉
            if (partnerdto.IdmarketingOrgan != null && partnerdto.IdmarketingOrgan.ToString() != "1")
            {
                return null;
            }
            if (hadBakCode)
            {
                isNewAdd = false;
            }

            if (isNewAdd)
            {
                partnerdto.Code = oldcode;
                partnerdto.Name = oldname;
                partnerdto.Status = DTOStatus.New;

                // The settlement partner and salesman links are never carried over to a new
                // partner.
                partnerdto.SettlementPartner = null;
                partnerdto.IdSettlementPartner = null;
                partnerdto.IdsaleMan = null;
                partnerdto.SaleMan = null;

                #region 往来单位分类
                if (partnerdto.PartnerClass == null)
                {
                    // When the target requires partner classes and the source partner has none,
                    // the error is logged, the code joins the failed list, and the partner is
                    // skipped.
                    if (ishasPartnerClass)
                    {
                        WriteErrLog(partnerdto, "在转换往来单位时：目标账套启用往来单位分类管理，但是来源的往来单位没有分类");
                        return null;
                    }
                }
                if (partnerdto.PartnerClass != null)
                {
                    if (ishasPartnerClass)
                    {
                        //建立引用
                        SyncPartnerClass sync = new SyncPartnerClass();
                        sync.syncConfigInfo = this.syncConfigInfo;
                        // The class is resolved through a fresh SyncPartnerClass, which may create
                        // it in the target. A null result clears the class instead of keeping a
                        // source-side reference.
                        PartnerClassDTO dto = sync.SyncReferDto(partnerdto.PartnerClass);
                        if (dto != null)
                        {
                            partnerdto.PartnerClass = dto;
                            partnerdto.IdpartnerClass = dto.ID.ToString();
                        }
                        else
                        {
                            partnerdto.PartnerClass = null;
                            partnerdto.IdpartnerClass = null;
                        }
                    }
                }
                // If the target does not use partner classes, any class from the source is
                // dropped.
                if (partnerdto.PartnerClass != null && ishasPartnerClass == false)
                {
                    partnerdto.PartnerClass = null;
                    partnerdto.IdpartnerClass = null;
                }
                #endregion

                #region//基础档案-机构
                // Without multi-organisation marketing the organisation link is cleared; with it,
                // every new partner is assigned organisation "1".
                if (hasMultiMarketing == false)
                {
                    partnerdto.IdmarketingOrgan = null;//不启用的话营销机构为默认机构
                    partnerdto.MarketingOrgan = null;
                }
                else
                {
                    partnerdto.IdmarketingOrgan = "1";//营销机构都为默认机构
                }

                if (partnerdto.PartnerAddresDTOs.Count > 0)
                {
                    foreach (PartnerAddressDTO paDTO in partnerdto.PartnerAddresDTOs)
                    {
                        // A mobile number that fails IsNumber is blanked instead of failing the
                        // create. For example, "123-456" becomes empty while "123456" is kept.
                        if (paDTO.MobilePhone != null && paDTO.MobilePhone.Length > 0)//因为手机是数字类型的
                        {
                            if (!IsNumber(paDTO.MobilePhone))
                            {
                                paDTO.MobilePhone = string.Empty;
                            }
                        }
                        // Each address is marked New so that it is inserted together with the
                        // partner.
                        paDTO.Status = DTOStatus.New;
                    }
                }
                #endregion


                if (partnerdto.SaleDepartment != null)
                {
                    //建立引用
                    SyncDepartment sync = new SyncDepartment();
                    sync.syncConfigInfo = this.syncConfigInfo;
                    // Maps the sale department to its target record through SyncDepartment; if
                    // that returns null, both the object and its ID are cleared.
                    DepartmentDTO dto = sync.SyncReferDto(partnerdto.SaleDepartment);
                    if (dto != null)
                    {
                        partnerdto.SaleDepartment = dto;
                        partnerdto.IdsaleDepartment = dto.ID;
                    }
                    else
                    {
                        partnerdto.SaleDepartment = null;
                        partnerdto.IdsaleDepartment = null;

                    }
                }

                if (partnerdto.SaleMan != null)
                {
                    //建立引用
                    SyncPerson sync = new SyncPerson();
                    sync.syncConfigInfo = this.syncConfigInfo;
                    PersonDTO dto = sync.SyncReferDto(partnerdto.SaleMan);
                    if (dto != null)
                    {
                        partnerdto.SaleMan = dto;
                        partnerdto.IdsaleMan = dto.ID;
                    }
                    else
                    {
                        partnerdto.SaleMan = null;
                        partnerdto.IdsaleMan = null;

                    }
                }

                if (partnerdto.District != null)
                {
                    //建立引用
                    SyncDistrict sync = new SyncDistrict();
                    sync.syncConfigInfo = this.syncConfigInfo;
                    // Maps the district the same way through SyncDistrict, clearing both fields
                    // when no target district is returned.
                    DistrictDTO dis = sync.SyncReferDto(partnerdto.District);
                    if (dis != null)
                    {
                        partnerdto.District = dis;
                        partnerdto.Iddistrict = dis.ID;
                    }
                    else
                    {
                        partnerdto.Iddistrict = null;
                        partnerdto.District = null;
                    }
                }

                // Clears the remaining references and the four balances, and resets the
                // SellCustomer and Disabled flags, so that none of these values is copied from the
                // source.
                partnerdto.IdPmarketingOrgan = null;
                partnerdto.PmarketingOrgan = null;
                partnerdto.PriceGrade = (EnumItem)null;
                partnerdto.TaxRate = (EnumItem)null;
                partnerdto.Accbank = (EnumItem)null;
                partnerdto.SellCustomer = false;

                partnerdto.APBalance = null;
                partnerdto.ARBalance = null;
                partnerdto.AdvPBalance = null;
                partnerdto.AdvRBalance = null;
                partnerdto.Disabled = false;

            }
            else
            {
                IList newfindlist = null;
                if (hadBakCode)
                    newfindlist = service.FindList("*", "Code ='" + covertstr(partnerdto.Code) + "'");

                foreach (object o in newfindlist)
                {
                    partnerdto = (PartnerDTO)((PartnerDTO)o).Clone();
                }
            }
            return partnerdto;
        }

        public PartnerDTO SyncReferDto(PartnerDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            bool shouldExcute = false;
            foreach (PartnerDTO _dto in sourcealllist)
            {
                // Unlike the other sync classes here, the match is on exact, case-sensitive Code
                // rather than ID. A partner absent from the source list gives null.
                if (dto.Code == _dto.Code)
                {
                    dto = (PartnerDTO)_dto.Clone();
                    shouldExcute = true;
                    break;
                }
            }
            if (shouldExcute == false)
            {
                return null;
            }

            // SetDTO can return null (skipped partner), and Sync(dto) returns null when Create
            // fails, so every later step checks for null.
            PartnerDTO newdto = SetDTO(dto);
            if (newdto != null && newdto.Status == DTOStatus.New)
            {
                newdto = this.Sync(newdto);
            }

            if (newdto != null)
            {
                newdto.Status = DTOStatus.Default;
            }
            return newdto;
        }

        /// <summary>
        /// 引用同步专用往来单位（直接获取更新后的）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, PartnerDTO> SyncReferDto(List<PartnerDTO> list)
        {
            Dictionary<string, PartnerDTO> ht = new Dictionary<string, PartnerDTO>();
            foreach (var dto in list)
            {
                // Keyed by input ID string; values can be null for partners that were not found,
                // were skipped or failed. A repeated ID makes Add throw.
                ht.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return ht;
        }

        /// <summary>
        ///  调用目标服务进行操作
        /// </summary>
        public override void Sync()
        {
            // With the Default basic-data range, partners are not synced.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Default)
            {
                return;
            }

            //真实迁移
            sourcealllist = GetSourceList("1=1");

            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (PartnerDTO sourceDto in sourcealllist)
                {
                    // Skipped partners come back null, and existing ones come back without New
                    // status; neither is sent to Create.
                    PartnerDTO targetDto = SetDTO(sourceDto);
                    if (targetDto != null && targetDto.Status == DTOStatus.New)
                    {
                        this.Sync(targetDto);
                    }
                }
            }
        }

        /// <summary>
        /// 目标库（往来单位）数据更新
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<PartnerDTO> list)
        {
            foreach (PartnerDTO dto in list)
            {
                // The returned DTO is ignored here, so failures show only in the counters and the
                // log.
                this.Sync(dto);
            }
        }
        /// <summary>
        /// 同步（往来单位）到目标库
        /// </summary>
        /// <param name="dto"></param>
        public PartnerDTO Sync(PartnerDTO dto)
        {
            try
            {
                // On success both the instance counter and the Logs counter rise by one. On
                // failure both fail counters rise, and null is returned to signal it.
                service.Create(dto);
                syncSucessCount++;
                Logs.PartnerSucCount++;
            }
            catch (Exception ex)
            {

                syncFailCount++;
                Logs.PartnerFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
                dto = null;
            }
            return dto;
        }
        private void WriteErrLog(PartnerDTO dto, string errmsg)
        {
            StringBuilder log = new StringBuilder();
            log.Append("往来单位").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);
            // Failed codes are joined with commas without a leading separator, for example
            // "C1,C2".
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                this.syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                this.syncNoSucess_Codes.Append("," + dto.Code);
            }
            Logs.WriteLog(log.ToString());
        }
        /// <summary>
        /// 输出同步结果日志
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.EachTableSync)
            {
                StringBuilder log = new StringBuilder();
                // The total here is instance successes plus failures; partners skipped in SetDTO
                // are not in either count.
                log.Append(" 同步往来单位成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条往来单位").Append("， 同步成功" + this.syncSucessCount.ToString() + "条往来单位");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    log.Append("，没有成功的往来单位编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(log.ToString(), LogLevel.Message);
            }
        }

        public string GetLogString()
        {
            string logInfo = string.Empty;
            StringBuilder log = new StringBuilder();
            // Uses the Logs counters, which gather results from every SyncPartner instance,
            // including ones created by other sync classes.
            log.Append(" 同步往来单位成功，总共" + (Logs.PartnerSucCount + Logs.PartnerFailCount).ToString() + "条往来单位").Append("， 同步成功" + Logs.PartnerSucCount.ToString() + "条往来单位");
            if (this.syncNoSucess_Codes.Length > 0)
            {
                log.Append("，没有成功的往来单位编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return log.ToString();
        }

        /// <summary>
        /// 判断字符串是否为数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNumber(string str)
        {
            // Matches an optional leading minus, one or more digits, an optional dot and more
            // digits. For example, "12", "-3.5" and "7." pass, while ".5", "+1" and "1 2" fail.
            string str1 = @"^[-]?\d+[.]?\d*$";
            if (System.Text.RegularExpressions.Regex.IsMatch(str, str1) == false)
            { return false; }

            return true;
        }
        #endregion
    }
}
