/*
 * Validates and completes a member stored-value document before it is created. PreCreate is the
 * entry point: unless the dynamic field __IsJumpPreCreate__ is true, it checks that stored value
 * is enabled for each listed member and that the operator holds the Add right. It then resolves
 * the header (date, amount, external code, store, integral member), the detail rows, the
 * settlement rows and finally the marketing organisation, stopping at the first failure. Each step
 * looks references up by code or name through GetFirst, replaces the incoming objects with the
 * stored records and copies their ids onto the document. Errors collect in one shared
 * MethodReturns, and Succes is set true only after every step passes.
 */
using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.DR.Base;
using System.Collections.Generic;

namespace Ufida.T.ME.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// 普通储值业务逻辑
    /// </summary>
    public class MemberStorageExt
    {
        /// <summary>
        /// Used for the per-member enable check in IsEnableMemberStorage.
        /// </summary>
        private MemberStorageBP memberbp;
        private Ufida.T.ME.BE.MemberStorage memberbe;
        /// <summary>
        /// Resolved from the service factory when the object is constructed; CheckMemberType and
        /// ProcMemberIntegral use it to load the type of a found member by its id.
        /// </summary>
        private Ufida.T.AA.DR.Interface.IMemberType memberTypeService = Ufida.T.EAP.Aop.ServiceFactory.getService<IMemberType>();

        /// <summary>
        /// Either argument may be null, and a fresh MemberStorageBP or MemberStorage is created in
        /// its place, so neither field is null after construction.
        /// </summary>
        public MemberStorageExt(MemberStorageBP bp, Ufida.T.ME.BE.MemberStorage be)
        {
            if (bp == null)
            {
                this.memberbp = new MemberStorageBP();
            }
            else
            {
                this.memberbp = bp;
            }
            if (be == null)
            {
                this.memberbe = new Ufida.T.ME.BE.MemberStorage();
            }
            else
            {
                this.memberbe = be;
            }


        }

        /// <summary>
        /// 是否有权限
        /// </summary>
        /// <returns></returns>
        protected bool IsHasAuth(string authName, MethodReturns returns)
        {
            // Asks the privilege service whether the current user holds the named right under
            // function ME26; the error text added on refusal is the same whatever authName is
            // passed.
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo;
            bool result = (Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService>().IsHasHoldFunctionAuth(user.UserID, "ME26", authName));
            if (!result)
            {
                returns.AddErrorMessage("当前操作员没有会员储值单新增权限");
            }
            return result;

        }

        /// <summary>
        ///  判断是否启用会员储值
        /// </summary>
        /// <param name="idmember"></param>
        /// <param name="returns"></param>
        /// <returns></returns>
        protected bool IsEnableMemberStorage(int idmember, MethodReturns returns)
        {
            // The ME/UMember account option decides whether a per-member check is needed: the
            // member is asked about only when the value is the string "1", and any other value
            // lets every member through.
            Ufida.T.SM.AccountOption.Interface.IAccountOptionService aoservice = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>();
            Ufida.T.SM.DTO.AccountOptionDTO noption = aoservice.GetAccountInfo("ME", "UMember");
            if (noption.Value == "1")
            {
                bool result = memberbp.IsEnableMemberStorageForMemberId(idmember);
                if (!result)
                {
                    returns.AddErrorMessage("会员储值余额尚未同步至U会员，无法储值。U会员可前往会员中心进行储值！");
                }
                return result;
            }

            return true;
        }

        /// <summary>
        /// 预新增处理
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MethodReturns PreCreate(Ufida.T.ME.DTO.MemberStorageDTO dto)
        {
            MethodReturns returns = new MethodReturns();
            // Callers can set this dynamic field to skip every check below, and the document is
            // then reported as successful unchanged; a missing value falls back to false.
            bool isJumpPreCreate = SafeConvert.SafeBool(dto.GetDynamicFieldValue("__IsJumpPreCreate__"), false);
            //如果不跳过预新增
            if (!isJumpPreCreate)
            {
                //启用验证
                if (!PreEnableMemberStorage(dto, returns)) { return returns; }

                // Order matters: || stops at the first false, so the right is checked before any
                // lookup, and ProcStorageDTO runs only after ProcHeader has confirmed the non-zero
                // StorageAmount that the detail and settlement totals are compared against.
                if
                    (
                    !IsHasAuth("Add", returns)
                    || !ProcHeader(dto, returns)
                    || !ProcStorageDTO(dto, returns)
                    )
                {
                    return returns;
                }

                //卡号冗余处理
                if (dto.StorageDetails.Count == 1)
                {
                    // By now CheckMemberType has replaced each detail's Member with the stored
                    // record, so this copies the card code from the database; with two or more
                    // members the header card code is left as sent.
                    dto.CardCode = dto.StorageDetails[0].Member.CardCode;
                }

                //处理市场机构
                if (!ProcMarketingOrgan(dto, returns))
                {
                    return returns;
                }
            }

            // MethodReturns starts with Succes false, so every earlier return reports failure;
            // this line is reached only when all checks passed or the skip flag was set.
            returns.Succes = true;
            return returns;
        }

        /// <summary>
        /// Runs before every other validation and queries the member table directly, so the call
        /// stops early when stored value is not enabled for a listed member. Null rows and null
        /// members are skipped here and rejected later by ProcStorageDetails and CheckMemberType;
        /// the loop ends at the first refused member, whose message IsEnableMemberStorage has
        /// already added.
        /// </summary>
        private bool PreEnableMemberStorage(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns rt)
        {
            bool isEnablePre = true;
            var dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            if (dto.StorageDetails == null)
            {
                return isEnablePre;
            }
            foreach (var sd in dto.StorageDetails)
            {
                if (sd == null || sd.Member == null)
                {
                    continue;
                }
                // The card code, or else the member code, is quoted into the SQL text, so
                // EscapeQuote must run first. A member with no matching row is left to the
                // detail checks, which report it.
                string sqlId = IsNullOrEmptyOrSpace(sd.Member.CardCode)
                    ? string.Format(@"select id from aa_dr_member where code='{0}'", EscapeQuote(sd.Member.Code))
                    : string.Format(@"select id from aa_dr_member where cardcode='{0}'", EscapeQuote(sd.Member.CardCode));
                object idValue = dbSession.findValue(sqlId);
                if (idValue == null || idValue is DBNull)
                {
                    continue;
                }
                var memberId = Convert.ToInt32(idValue);
                if (!IsEnableMemberStorage(memberId, rt))
                {
                    isEnablePre = false;
                    break;
                }
            }
            return isEnablePre;
        }

        /// <summary>
        /// 处理市场机构
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="returns"></param>
        /// <returns></returns>
        private bool ProcMarketingOrgan(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            // Unlike the store and the integral member, the marketing organisation is mandatory
            // and must be given by code.
            if (dto.MarketingOrgan == null || IsNullOrEmptyOrSpace(dto.MarketingOrgan.Code))
            {
                returns.AddErrorMessage("请传入机构编码信息！");
                return false;
            }

            // The organisation always has a Code here. Quotes are doubled so the
            // value cannot end the OQL string.
            string whereOql = " MarketingOrganDTO.Code = '" + EscapeQuote(dto.MarketingOrgan.Code.Trim()) + "'";
            // GetFirst's default select loads only id, code and name, and the found record then
            // replaces the incoming organisation object.
            MarketingOrganDTO dtoMarketingOrgan = GetFirst("", whereOql, new MarketingOrganDTO()) as MarketingOrganDTO;
            if (dtoMarketingOrgan != null)
            {
                dto.MarketingOrgan = dtoMarketingOrgan;
                dto.IdmarketingOrgan = dtoMarketingOrgan.ID;
                return true;
            }
            else
            {
                returns.AddErrorMessage("机构编码不存在，请传入正确的机构编码！");
                return false;
            }
        }

        /// <summary>
        /// t通过Oql条件查询
        /// </summary>
        /// <param name="selectOql"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        private Ufida.T.EAP.Domains.DTO GetFirst(string selectOql, string whereOql, Ufida.T.EAP.Domains.DTO dto)
        {
            Ufida.T.EAP.Domains.NewDTOPersister persister = new Ufida.T.EAP.Domains.NewDTOPersister();
            Ufida.T.EAP.Domains.OqlCommand oql = new Ufida.T.EAP.Domains.OqlCommand();
            // An empty or null selectOql falls back to id, code and name, so callers that need
            // more columns, such as disabled or the member balances, must list them.
            if (string.IsNullOrEmpty(selectOql))
            {
                oql.SelectOql = "id,code,name";
            }
            else
            {
                oql.SelectOql = selectOql;
            }
            oql.WhereOql = whereOql;
            System.Collections.IList results = persister.Search(dto, oql);
            // The prototype dto decides which entity is searched; when several rows match only the
            // first returned is used, and no match gives null.
            if (results.Count > 0)
            {
                return results[0] as Ufida.T.EAP.Domains.DTO;
            }
            return null;
        }

        /// <summary>
        /// 设置储值单主表信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool ProcHeader(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            if (dto == null)
            {
                returns.AddErrorMessage("参数不能为空");
                return false;
            }

            //储值日期，如果没传，默认是当天
            if (dto.VoucherDate == DateTime.MinValue)
            {
                dto.VoucherDate = DateTime.Today;
            }

            //储值总额
            if (!dto.StorageAmount.HasValue)
            {
                returns.AddErrorMessage("没有传入储值总额(StorageAmount)");
                return false;
            }
            // Positive and negative amounts both pass; only exactly zero is refused.
            if (dto.StorageAmount.HasValue && dto.StorageAmount == 0)
            {
                returns.AddErrorMessage("储值总额不能为0");
                return false;
            }

            //外部系统单据编码
            if (!CheckExternalCode(dto, returns))
            {
                return false;
            }

            //门店处理
            if (!ProcStore(dto, returns))
            {
                return false;
            }

            //积分会员
            if (!ProcMemberIntegral(dto, returns))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查外部系统单据编码
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool CheckExternalCode(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            //外部系统单据编码
            if (IsNullOrEmptyOrSpace(dto.ExternalCode))
            {
                returns.AddErrorMessage("没有传入外部系统单据编码(ExternalCode)");
                return false;
            }

            // Any stored document with the same trimmed external code blocks creation; the default
            // id, code and name columns are enough for this existence test.
            string whereOql = " MemberStorageDTO.ExternalCode='" + EscapeQuote(dto.ExternalCode.Trim()) + "'";
            if (GetFirst(null, whereOql, new Ufida.T.ME.DTO.MemberStorageDTO()) is Ufida.T.ME.DTO.MemberStorageDTO)
            {
                returns.AddErrorMessage("外部系统单据编码(ExternalCode):" + dto.ExternalCode.Trim() + "已使用");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理储值单从表信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool ProcStorageDTO(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            // Both child lists must hold at least one entry before any total is computed.
            if (dto.StorageDetails == null || dto.StorageDetails.Count == 0)
            {
                returns.AddErrorMessage("没有传入储值明细(StorageDetails)");
                return false;
            }
            if (dto.StorageMutiSettleDetails == null || dto.StorageMutiSettleDetails.Count == 0)
            {
                returns.AddErrorMessage("没有传入结算方式(StorageMutiSettleDetails)");
                return false;
            }

            /*
             VOU	储值单	StorageDetails	子表	List<Ufida.T.ME.DTO.MemberStorageDetailDTO>	StorageDetails
             VOU	储值单	StorageMutiSettleDetails	子表	List<Ufida.T.ME.DTO.MemberStorageMutiSettleDetailDTO>	StorageMutiSettleDetails
             */

            decimal? totalStorageAmount = 0;

            // ProcStorageDetails resolves every detail row and sums ThisStorageAmount; for
            // example, rows of 100 and 50 give 150, which must then equal StorageAmount.
            if (!ProcStorageDetails(dto, returns, out totalStorageAmount))
            {
                return false;
            }

            //储值总额为空，则以储值明细金额计算
            if (!dto.StorageAmount.HasValue)
            {
                dto.StorageAmount = totalStorageAmount;
            }
            // The comparison is exact decimal equality, so a header amount of 150 against details
            // of 100 and 49.99 fails. When reached from PreCreate the amount is always present,
            // because ProcHeader refused a missing one.
            if (dto.StorageAmount.HasValue && dto.StorageAmount != totalStorageAmount)
            {
                returns.AddErrorMessage("储值明细金额合计与储值总额不相等");
                return false;
            }

            decimal? totalStorageSettleAmount = 0;

            // Settlement rows must add up to the same amount; continuing the example, settlements
            // of 120 and 30 give 150 and pass.
            if (!ProcStorageSettleDetails(dto, returns, out totalStorageSettleAmount))
            {
                return false;
            }

            if (dto.StorageAmount.HasValue && dto.StorageAmount != totalStorageSettleAmount)
            {
                returns.AddErrorMessage("结算方式明细金额合计与储值总额不相等");
                return false;
            }


            // The maker fields come from the current context user, and the header is marked New.
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo;
            dto.Maker = user.Name;
            dto.MakerId = user.ID;
            dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;

            //计算平均储值
            dto.SingleStorageAmount = dto.StorageAmount / dto.MemberQuantity;

            // The average computed above divides by MemberQuantity, the count of distinct card
            // codes set by ProcStorageDetails, which is at least 1 here; 150 over two members
            // gives 75 each. The posting state is then taken from the DocPostStates enum under key
            // 00.
            Ufida.T.EAP.Interface.IEnumService enumService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Interface.IEnumService>();
            //单据处理状态，未处理 00
            dto.PostState = enumService.getEnumValue("DocPostStates", "00");

            return true;
        }

        /// <summary>
        /// Each settlement row must be non-null, carry a non-zero amount and pass CheckSettleStyle;
        /// it is then numbered, marked New and linked to the header id. The running total starts at
        /// 0 and is used by the caller only when this returns true.
        /// </summary>
        private bool ProcStorageSettleDetails(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns, out decimal? totalStorageSettleAmount)
        {
            int rowNum;
            decimal total = 0;
            totalStorageSettleAmount = total;

            rowNum = 0;
            //结算明细行
            foreach (Ufida.T.ME.DTO.MemberStorageMutiSettleDetailDTO rowSettleDetail in dto.StorageMutiSettleDetails)
            {
                if (rowSettleDetail == null)
                {
                    returns.AddErrorMessage("没有传入结算方式明细(MemberStorageMutiSettleDetailDTO)");
                    return false;
                }

                if (!rowSettleDetail.StorageAmount.HasValue || rowSettleDetail.StorageAmount == 0)
                {
                    returns.AddErrorMessage("结算储值金额(StorageAmount)不能为0");
                    return false;
                }

                if (!CheckSettleStyle(rowSettleDetail, returns))
                {

                    return false;
                }
                // Rows are numbered from zero with four digits: the first row gets 0000, the
                // second 0001.
                rowSettleDetail.Code = rowNum.ToString("0000");
                rowSettleDetail.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                rowSettleDetail.IdmemberStorageDTO = dto.ID;

                totalStorageSettleAmount = totalStorageSettleAmount + rowSettleDetail.StorageAmount;

                rowNum++;
            }
            return true;
        }


        /// <summary>
        /// Each detail row needs a ThisStorageAmount (zero passes here, unlike settlement rows), a
        /// member accepted by CheckMemberType and an optional upgraded type that
        /// ProcMemberAfterType accepts, and card codes may not repeat. MemberQuantity is set to the
        /// number of accepted rows.
        /// </summary>
        private bool ProcStorageDetails(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns, out decimal? totalStorageAmount)
        {

            List<string> cardCodeTmp = new List<string>();//用于记会员卡号，查有没重复

            decimal total = 0;
            totalStorageAmount = total;
            //储值明细行
            foreach (Ufida.T.ME.DTO.MemberStorageDetailDTO rowDetail in dto.StorageDetails)
            {
                if (rowDetail == null)
                {
                    returns.AddErrorMessage("没有传入储值明细(MemberStorageDetailDTO)");
                    return false;
                }

                if (!rowDetail.ThisStorageAmount.HasValue)
                {
                    returns.AddErrorMessage("没有传入本次储值金额(ThisStorageAmount)");
                    return false;
                }


                if (
                    !CheckMemberType(rowDetail, returns)
                    || !ProcMemberAfterType(rowDetail, returns)
                    )
                {
                    return false;
                }

                // CheckMemberType has swapped in the stored member, so the comparison uses card
                // codes from the database: the same member given once by card code and once by
                // member code is caught as a duplicate.
                if (cardCodeTmp.Contains(rowDetail.Member.CardCode.Trim()))
                {
                    returns.AddErrorMessage("储值明细(StorageDetails)会员卡号有重复值");
                    return false;
                }

                rowDetail.IdmemberStorageDTO = dto.ID;
                rowDetail.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                cardCodeTmp.Add(rowDetail.Member.CardCode.Trim());

                totalStorageAmount = totalStorageAmount + rowDetail.ThisStorageAmount;
            }

            dto.MemberQuantity = cardCodeTmp.Count;
            return true;
        }

        /// <summary>
        /// 检查会员类型
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool CheckMemberType(Ufida.T.ME.DTO.MemberStorageDetailDTO dto, MethodReturns returns)
        {
            if (dto.Member == null)
            {
                returns.AddErrorMessage("储值明细(StorageDetails)会员为空");
                return false;
            }

            // Each identifier that was not sent becomes 1 =2, which never matches, so the OR
            // matches only on what was given; when neither is given no member is found and the
            // not-found message follows.
            string whereOqlCardCode = " 1 =2 ";
            string whereOqlCode = " 1 =2 ";

            if (!IsNullOrEmptyOrSpace(dto.Member.CardCode))
            {
                whereOqlCardCode = " MemberDTO.CardCode = '" + EscapeQuote(dto.Member.CardCode.Trim()) + "' ";
            }
            if (!IsNullOrEmptyOrSpace(dto.Member.Code))
            {
                whereOqlCode = " MemberDTO.Code = '" + EscapeQuote(dto.Member.Code.Trim()) + "' ";
            }

            // Besides matching the identifier, the member must have memberstate 1636, an
            // EffectiveDate no later than today and an ExpirationDate that is empty or not yet
            // past.
            string whereOql = string.Format(@"(({0}) or ({1})) and MemberDTO.memberstate=1636 and MemberDTO.EffectiveDate<="
                + EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, EAP.DataStruct.TPDateTime.ToSQLStyle.Date)
                + @" and (MemberDTO.ExpirationDate>="
                + EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, EAP.DataStruct.TPDateTime.ToSQLStyle.DateTime)
                + @" or MemberDTO.ExpirationDate is NULL)", whereOqlCardCode, whereOqlCode);
            // The balance fields, ts and UID are listed because the default select loads only id,
            // code and name, and the balances are copied onto the detail row below.
            string selectOql = "id,code,name,cardcode,idmembertype,totalstorage,balancetotalstorage,ts,memberstate,UID";

            MemberDTO dtoMember = GetFirst(selectOql, whereOql, new MemberDTO()) as MemberDTO;
            if (dtoMember != null)
            {
                MemberTypeDTO dtoMemberType;

                dtoMemberType = memberTypeService.FindByIdNoAuth(dtoMember.IdmemberType);

                // The member's type must allow stored value; that type is kept as
                // IdmemberTypeBefore, while ProcMemberAfterType may set a separate target type.
                if (dtoMemberType != null && dtoMemberType.IsStorage)
                {
                    dto.Member = dtoMember;
                    dto.Idmember = dtoMember.ID;
                    dto.BalanceTotalStorage = dtoMember.BalanceTotalStorage;
                    dto.TotalStorageAmount = dtoMember.TotalStorage;
                    dto.IdmemberTypeBefore = dtoMemberType.ID;
                    return true;
                }
                else
                {
                    returns.AddErrorMessage("会员卡号或编号：" + (IsNullOrEmptyOrSpace(dto.Member.CardCode) ? dto.Member.Code.Trim() : dto.Member.CardCode.Trim()) + "对应会员类型不对");
                    return false;
                }
            }
            returns.AddErrorMessage("会员卡号或编号：" + (IsNullOrEmptyOrSpace(dto.Member.CardCode) ? (dto.Member.Code ?? "").Trim() : dto.Member.CardCode.Trim()) + "不存在或尚未启用");
            return false;

        }


        /// <summary>
        ///  检查升级后会员类型
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="returns"></param>
        /// <returns></returns>
        private bool ProcMemberAfterType(Ufida.T.ME.DTO.MemberStorageDetailDTO dto, MethodReturns returns)
        {
            // The upgraded type is optional: a missing object, or one with neither code nor name,
            // passes with nothing changed.
            if
                (
                dto.MemberType == null
                || (IsNullOrEmptyOrSpace(dto.MemberType.Code)
                && IsNullOrEmptyOrSpace(dto.MemberType.Name))
                )
            {
                return true;
            }

            // The clause opens with (1=2 so each supplied field can be appended as an or branch;
            // code and name are alternatives, and only types with IsSystem=0 qualify.
            string whereOql = " (1=2";
            if (!IsNullOrEmptyOrSpace(dto.MemberType.Code))
            {
                whereOql += " or MemberTypeDTO.Code = '" + EscapeQuote(dto.MemberType.Code.Trim()) + "'";
            }

            if (!IsNullOrEmptyOrSpace(dto.MemberType.Name))
            {
                whereOql += " or MemberTypeDTO.Name = '" + EscapeQuote(dto.MemberType.Name.Trim()) + "'";
            }
            whereOql += ") and MemberTypeDTO.IsSystem=0";

            MemberTypeDTO dtoMemberType = GetFirst(null, whereOql, new MemberTypeDTO()) as MemberTypeDTO;
            if (dtoMemberType != null)
            {
                dto.MemberType = dtoMemberType;
                dto.IdmemberType = dtoMemberType.ID;
                return true;
            }
            returns.AddErrorMessage("当前升级后类型(MemberType)不存在");
            return false;
        }

        /// <summary>
        /// 检查结算
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool CheckSettleStyle(Ufida.T.ME.DTO.MemberStorageMutiSettleDetailDTO dto, MethodReturns returns)
        {
            // A settlement style is required and is looked up by its exact name, without trimming;
            // it must exist and must not be disabled.
            if (dto != null && dto.SettleStyle != null && !IsNullOrEmptyOrSpace(dto.SettleStyle.Name))
            {
                string whereOql = " 1=1 and SettleStyleDTO.name='" + EscapeQuote(dto.SettleStyle.Name) + "'";
                SettleStyleDTO dtoSettleStyle = GetFirst("ID,disabled", whereOql, new SettleStyleDTO()) as SettleStyleDTO;
                if (dtoSettleStyle == null)
                {
                    returns.AddErrorMessage("结算方式name：" + dto.SettleStyle.Name + "对应结算方式不存在");
                    return false;
                }
                if (dtoSettleStyle.Disabled)
                {
                    returns.AddErrorMessage("结算方式name：" + dto.SettleStyle.Name + "对应结算方式已无效");
                    return false;
                }
                dto.IdsettleStyle = dtoSettleStyle.ID;
            }
            else
            {
                returns.AddErrorMessage("结算方式不能为空");
                return false;
            }

            // A bank account is required in the same way, so a row without one fails; this check
            // runs only after the settlement style has passed and its id has been set.
            if (dto != null && dto.BankAccount != null && !IsNullOrEmptyOrSpace(dto.BankAccount.Name))
            {
                string whereOql = " 1=1 and BankAccountDTO.name='" + EscapeQuote(dto.BankAccount.Name) + "'";
                BankAccountDTO dtoBankAccount = GetFirst("ID,disabled", whereOql, new BankAccountDTO()) as BankAccountDTO;
                if (dtoBankAccount == null)
                {
                    returns.AddErrorMessage("账号name：" + dto.BankAccount.Name + "对应账号信息不存在或者已无效");
                    return false;
                }
                if (dtoBankAccount.Disabled)
                {
                    returns.AddErrorMessage("账号name：" + dto.BankAccount.Name + "对应账号信息已无效");
                    return false;
                }
                dto.IdbankAccount = dtoBankAccount.ID;
                return true;
            }
            else
            {
                returns.AddErrorMessage("账号信息不能为空");
                return false;
            }
        }

        /// <summary>
        /// 积分会员
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool ProcMemberIntegral(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            // && binds tighter than ||, so this passes with nothing changed when there is no
            // integral member or when both its card code and code are blank.
            if (dto.IntegralMember == null
                || IsNullOrEmptyOrSpace(dto.IntegralMember.CardCode)
                && IsNullOrEmptyOrSpace(dto.IntegralMember.Code))
            {
                return true;
            }

            MemberDTO dtoMember = null;
            string whereOql = " (1=2";

            if (!IsNullOrEmptyOrSpace(dto.IntegralMember.CardCode))
            {
                whereOql += " or MemberDTO.CardCode = '" + EscapeQuote(dto.IntegralMember.CardCode.Trim()) + "'";
            }
            if (!IsNullOrEmptyOrSpace(dto.IntegralMember.Code))
            {
                whereOql += " or MemberDTO.Code = '" + EscapeQuote(dto.IntegralMember.Code.Trim()) + "'";
            }
            // The same state and date window as in CheckMemberType applies; only id, code, name,
            // cardcode and idmembertype are loaded, since no balances are copied for the integral
            // member.
            whereOql += @") and MemberDTO.memberstate=1636 and MemberDTO.EffectiveDate<="
                + EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, EAP.DataStruct.TPDateTime.ToSQLStyle.Date)
                + @" and (MemberDTO.ExpirationDate>="
                + EAP.DataStruct.TPDateTime.ToSQL(DateTime.Now, EAP.DataStruct.TPDateTime.ToSQLStyle.DateTime)
                + @" or MemberDTO.ExpirationDate is NULL)";

            dtoMember = GetFirst("id,code,name,cardcode,idmembertype", whereOql, new MemberDTO()) as MemberDTO;

            if (dtoMember != null)
            {
                MemberTypeDTO dtoMemberType;

                dtoMemberType = memberTypeService.FindByIdNoAuth(dtoMember.IdmemberType);

                // Here the member's type must allow points (IsIntegral) rather than stored value.
                if (dtoMemberType != null && dtoMemberType.IsIntegral)
                {
                    dto.IntegralMember = dtoMember;
                    dto.IdIntegralMember = dtoMember.ID;
                    return true;
                }
                else
                {
                    returns.AddErrorMessage("当前积分会员(IntegralMember)应会员类型不对");
                    return false;
                }
            }
            returns.AddErrorMessage("当前积分会员(IntegralMember)不存在或尚未启用");
            return false;
        }

        /// <summary>
        /// 判断是否含中文
        /// </summary>
        /// <param name="str">需判断的文本</param>
        /// <returns>判断结果，True表示含中文，False表示不含中文</returns>
        private bool Ischinese(string str)
        {
            // Tests one character at a time against the range U+4E00 to U+9FA5; an empty string
            // gives false.
            for (int i = 0; i < str.Length; i++)
            {

                if (System.Text.RegularExpressions.Regex.IsMatch(str[i].ToString(), @"[\u4e00-\u9fa5]"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否含中文或则全角符号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IschineseOrFullWidth(string str)
        {
            // Any character above U+00FF counts, so full-width punctuation and CJK text both give
            // true, while Latin-1 letters such as é give false.
            for (int i = 0; i < str.Length; i++)
            {
                //如果含中文或则全角符号
                if (System.Text.RegularExpressions.Regex.IsMatch(str[i].ToString(), @"[^\x00-\xff]"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否null或空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsNullOrEmptyOrSpace(string str)
        {
            // Whitespace-only text counts as empty, so "  " gives true.
            if (string.IsNullOrEmpty(str) || str.Trim().Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 转义查询条件中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeQuote(string value)
        {
            // Null stays null; otherwise each single quote is doubled so the value stays inside
            // its quoted literal, and a'b becomes a''b.
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }


        /// <summary>
        /// 储值门店
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool ProcStore(Ufida.T.ME.DTO.MemberStorageDTO dto, MethodReturns returns)
        {
            // The store is optional; when it is given by code it must exist and be enabled
            // (disabled=0).
            if (dto.Store == null || IsNullOrEmptyOrSpace(dto.Store.Code))
            {
                return true;
            }

            StoreDTO dtoStore = null;

            string whereOql = " StoreDTO.disabled=0 and StoreDTO.Code = '" + EscapeQuote(dto.Store.Code.Trim()) + "'";
            dtoStore = GetFirst(null, whereOql, new StoreDTO()) as StoreDTO;

            if (dtoStore != null)
            {
                dto.Store = dtoStore;
                dto.Idstore = dtoStore.ID;
                return true;
            }
            else
            {
                returns.AddErrorMessage("当前门店(Store)不存在或已停用");
                return false;
            }
        }



    }
}
