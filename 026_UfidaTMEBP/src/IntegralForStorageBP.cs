/*
 * Handles the voucher that turns member loyalty points into stored-value balance. MemberChanged
 * loads members and builds one detail row per member. It then uses GetForStorageIntegral to work
 * out the points and amount to convert from the member type's rules in force on the voucher date.
 * Create and Update hold a shared static lock and validate through CheckUpdate before they persist
 * and call the voucher-code service under "ME28". Audit marks the voucher posted and passes SQL
 * fragments to the member service, which moves balances and writes log rows. FindById also checks
 * that the record falls inside the user's data authorization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;
using Ufida.T.ME.BE;
using Ufida.T.ME.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;

using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.DR.Base;
using Ufida.T.EAP.DataStruct;
using System.Collections;
using Ufida.T.BAP.BusinessApplication.DataAuth;

using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Data;
using Ufida.T.ME.BP;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using System.Dynamic;
using Ufida.T.EAP.Dal;
using System.Data.SqlClient;
namespace Ufida.T.ME.BP
{
    public class IntegralForStorageBP : BusinessVoucherBpBase<IntegralForStorage, IntegralForStorageDTO>
    {   IVoucherTypeService voucherTypeSrv =ServiceFactory.getService<IVoucherTypeService>();

        /// <summary>
        /// Static, so Create and Update calls on every instance in this process run one at a time
        /// through the check-then-save sequence.
        /// </summary>
        private static object sLock = new object();
        
        /// <summary>
        /// Gives a new voucher the current user's marketing organization, both as the reference
        /// object and as its id.
        /// </summary>
        public override IntegralForStorageDTO GetInstance(object args)
        {
            IntegralForStorageDTO dto = base.GetInstance(args);
            var user = ServiceFactory.getService<EAP.Privilege.Interface.IUserService>().GetCurrentUser();
            dto.MarketingOrgan = user.MarketingOrganDTO;
            dto.IdmarketingOrgan = user.IdMarketingOrgan;
            return dto;
        }
        public override IntegralForStorageDTO FindById(object id)
        {
            // A null from the base lookup means the record is gone, so it is reported as a
            // concurrency conflict rather than returned.
            IntegralForStorageDTO dto = base.FindById(id);
            if (dto == null)
            {
                throw new BusinessException("BAP_ConcurrencyException");
            }
            var transSrv = new NewDTOPersister();
            var cmd = new OqlCommand();
            // Builds a filter on this voucher's ID, doubling any single quote, and then appends
            // the data-authorization condition for "ME"/"ME28"/"findPage".
            string sql = typeof(IntegralForStorageDTO).Name + ".ID = '" + id.ToString().Replace("'", "''") + "'";
            string dataAuth = new DataAuthSqlBuilder().GetDataAuthSql("ME", "ME28", "findPage");
            sql = sql + " and " + dataAuth;
            // A count of zero means the record exists but lies outside the user's authorized data,
            // so it is rejected with a distinct error.
            if (int.Parse(transSrv.GetCount(new IntegralForStorageDTO(), sql).ToString()) <= 0)
            {
                throw new BusinessException("PR_UA_00011");
            }
            return dto;
        }

        /// <summary>
        /// Returns null when the filters match no member. Otherwise it returns one new detail row
        /// per member, filled in for members whose type has conversion rules.
        /// </summary>
        public IList<IntegralForStorageDetailDTO> MemberChanged(object memberIds, string voucherDate)
        {
            IMember iMember = ServiceFactory.getService<IMember>();
            string headSqlCols = "MemberDTO.Id,MemberDTO.Code,MemberDTO.CardCode,MemberDTO.Uid,MemberDTO.Name,MemberDTO.balanceintegral,MemberDTO.balancestorage,MemberDTO.balanceinteforstorage,MemberDTO.ts,MemberDTO.MemberState,MemberDTO.ExpirationDate,MemberDTO.IdmemberType,MemberType.{ID,Code,Name}";
            string WhereCondition = " 1=1 ";
            if (memberIds != null)
            {
                // memberIds arrives as a list-like string. For example ["1","2"] becomes " "1","2"
                // " here, and the next line turns it into '1','2' by trimming spaces and quotes
                // and escaping single quotes.
                string ids = memberIds.ToString().Replace('[', ' ').Replace(']', ' ');
                ids = string.Join(",", ids.Split(',').Select(memberId => "'" + memberId.Trim().Trim('"', '\'').Replace("'", "''") + "'"));
                WhereCondition += " and MemberDTO.Id in (" + ids + ")";
            }
            else
            {
                string safeVoucherDate = voucherDate == null ? null : voucherDate.Replace("'", "''");
                // With no ids given, it selects members valid on the voucher date and whose type
                // is flagged for both storage and integral. Each member's balance must be at least
                // the smallest FullIntegral among the type's rules in force that date. Missing
                // effective dates count as no limit on that side.
                WhereCondition += String.Format(@" and  isnull(convert(varchar(10), memberdto.effectivedate, 23),'')<='{0}' and '{0}'<=isnull(convert(varchar(10), memberdto.expirationdate, 23),'9999-12-31') and  MemberDTO.BalanceIntegral>=(select min([MemberTypeIntegralForStorage].fullintegral) as fullintegral from [AA_DR_MemberType_IntegralForStorageRule] [MemberTypeIntegralForStorage] where [MemberTypeIntegralForStorage].[idMemberTypeDTO]=MemberType.id and isnull(CONVERT(varchar(10), [MemberTypeIntegralForStorage].[effectivedate], 23),'')<='{0}' and '{0}'<=isnull(CONVERT(varchar(10), [MemberTypeIntegralForStorage].[expirationdate], 23),'9999-12-31') ) and MemberDTO.memberstate='1636' and MemberType.isstorage=1 and MemberType.isintegral=1 ", safeVoucherDate);
            }
            // The member authorization condition is appended in both branches, so the unrestricted
            // FindListNoAuth call still respects it.
            var auth = CommonFunctionHelper.GetMemberDTOAuth();
            WhereCondition += " " + auth;
            var memberlist = iMember.FindListNoAuth(headSqlCols, WhereCondition);
            if (memberlist.Count < 1)
            {
                return null;
            }

       
            IList<IntegralForStorageDetailDTO> detailDtoList = new List<IntegralForStorageDetailDTO>();
            IList<object> memberytpeIdList = new List<object>();
            IList<MemberTypeDTO> memberTypeList = new List<MemberTypeDTO>();
            IMemberType imemberType = ServiceFactory.getService<IMemberType>();
            //生成明细
            foreach (MemberDTO member in memberlist)
            {
                var detailDto = new IntegralForStorageDetailDTO
                {
                    Status = DTOStatus.New,
                    Member = member,
                    BalanceIntegralBefore = member.BalanceIntegral??0
                };
                // An empty BalanceStorage string is read as 0.
                member.BalanceStorageDecimal = decimal.Parse(member.BalanceStorage == string.Empty ? "0" : member.BalanceStorage);
                detailDto.BalanceStorageBefore = member.BalanceStorageDecimal ?? decimal.Zero;
                detailDto.BalanceInteForStorageBefore = member.BalanceInteForStorage ?? decimal.Zero;
                // Zero conversion first makes every "after" value equal its "before" value.
                // Members whose type has no rules keep these values.
                detailDto.ForStorageIntegral = decimal.Zero;
                detailDto.ForStorageAmount = decimal.Zero;
                detailDto.BalanceIntegralAfter = detailDto.BalanceIntegralBefore - detailDto.ForStorageIntegral;
                detailDto.BalanceStorageAfter = detailDto.BalanceStorageBefore + detailDto.ForStorageAmount;
                detailDto.BalanceInteForStorageAfter = detailDto.BalanceInteForStorageBefore + detailDto.ForStorageAmount;
                // Collects distinct member type ids so the rule lookup runs once for all members.
                if (!memberytpeIdList.Contains(member.IdmemberType))
                {
                    memberytpeIdList.Add(member.IdmemberType);

                }
                detailDtoList.Add(detailDto);
            }
            // Fetches the types with their rule lists as valid on the voucher date. Each detail
            // row then finds its rules by member type id.
            IList<MemberTypeDTO> memberTypeListTmp = imemberType.FindListByVoucherDate(memberytpeIdList, TPDateTime.ToDateTime(voucherDate));
            Dictionary<object, IList<IntegralForStorageRuleDTO>> typeRuleDic = new Dictionary<object, IList<IntegralForStorageRuleDTO>>();

            foreach (MemberTypeDTO t in memberTypeListTmp)
            {   
                typeRuleDic.Add(t.ID,t.IntegralForStorageRuleDetails);
            }


            foreach (IntegralForStorageDetailDTO detailDto in detailDtoList)
            {   

                if (typeRuleDic.ContainsKey(detailDto.Member.IdmemberType))
                {   
                    var detailRuleDTOList =typeRuleDic[detailDto.Member.IdmemberType];
                   // Attaches the applied rule list to the member as a dynamic field.
                   detailDto.Member.SetDynamicFieldValue("integralforstoragerulesrcs" , detailRuleDTOList);
                    GetForStorageIntegral(detailDto, detailRuleDTOList);
                }
            }
            return detailDtoList;
        }

        /// <summary>
        /// Converts greedily. For each usable rule, it takes as many whole multiples of
        /// FullIntegral as the remaining balance allows and adds InteForStorageAmount per multiple.
        /// It stops once the remainder is below the last rule's FullIntegral. Example: rules
        /// [500→60, 100→10], balance 1250. It takes 2×500, leaving 250 with amount 120, then 2×100,
        /// leaving 50 with amount 140. 50 &lt; 100 stops it. Result: 1200 points and 140 amount.
        /// </summary>
        private void GetForStorageIntegral(IntegralForStorageDetailDTO detailDto, IList<IntegralForStorageRuleDTO> ruleDetails)
        {
            if (ruleDetails == null || ruleDetails.Count < 1)
            {
                return;
            }
            decimal? amount = decimal.Zero;
            decimal? storageIntegral = decimal.Zero;
            decimal? remainStorageInte = decimal.Zero;
            decimal? remainStorageAmount = decimal.Zero;
            int times = 1;

            amount = detailDto.Member.BalanceIntegral;
            // The last rule in the list sets the stopping threshold, so the result depends on the
            // order the list arrives in.
            remainStorageInte = ruleDetails[ruleDetails.Count - 1].FullIntegral;
            foreach (var ruleDto in ruleDetails)
            {
                // When several rules share a FullIntegral, only those with the largest
                // InteForStorageAmount are used.
                if (ruleDetails.Where(ruleDetail => ruleDetail.FullIntegral == ruleDto.FullIntegral && ruleDetail.ID != ruleDto.ID && ruleDetail.InteForStorageAmount > ruleDto.InteForStorageAmount).Count() > 0)
                {
                    continue;
                }
                if (amount >= ruleDto.FullIntegral)
                {
                    times = 1;
                    if (ruleDto.FullIntegral != decimal.Zero)
                    {
                        // The cast truncates, so only whole multiples count. When FullIntegral is
                        // zero, times stays 1 and adds zero points.
                        times = (int)(amount / ruleDto.FullIntegral).Value;
                    }
                    storageIntegral += ruleDto.FullIntegral * times;
                    remainStorageAmount += ruleDto.InteForStorageAmount * times;
                    amount -= ruleDto.FullIntegral * times;
                }

                if (amount < remainStorageInte)
                {
                    break;
                }
            }
            // After-values are computed as before the loop, now with the computed conversion.
            detailDto.ForStorageIntegral = storageIntegral.Value;
            detailDto.ForStorageAmount = remainStorageAmount;
            detailDto.BalanceIntegralAfter = detailDto.BalanceIntegralBefore - detailDto.ForStorageIntegral;
            detailDto.BalanceStorageAfter = detailDto.BalanceStorageBefore + detailDto.ForStorageAmount;
            detailDto.BalanceInteForStorageAfter = detailDto.BalanceInteForStorageBefore + detailDto.ForStorageAmount;

        }

        #region 增删改审




        /// <summary>
        /// Inside the lock, it syncs references and validates, then picks a customer. It then
        /// creates the record and only afterwards runs the concurrent code handling for "ME28".
        /// </summary>
        public override void Create(IntegralForStorageDTO dto)
        {
            lock (sLock)
            {
                SyncReferenceHelper.SyncReferenceProperty(dto, null);
                CheckUpdate(dto);

                var user = ServiceFactory.getService<EAP.Privilege.Interface.IUserService>().GetCurrentUser();
                var transSrv = new NewDTOPersister();
                var partnerDto = new AA.DTO.PartnerDTO();
                var cmd = new OqlCommand();
                // Looks for partners that sell, are not disabled and belong to the user's
                // marketing organization. The first row returned becomes the voucher's customer.
                // If none is found, creation is refused.
                cmd.WhereOql = " SellCustomer=1 And disabled=0 And idMarketingOrgan='" + user.IdMarketingOrgan + "'";
                cmd.OPathStr = "ID,Code,Name";
                var custable = transSrv.SearchTable(partnerDto, cmd);
                if (custable != null && custable.DataTable.Rows.Count > 0)
                {
                    partnerDto = custable.getDTO(partnerDto, 0) as AA.DTO.PartnerDTO;
                }
                else { throw new BusinessException("ME_MemberStorage_NoPartner"); }
                if (partnerDto != null)
                {
                    dto.Idcustomer = partnerDto.ID;
                    dto.Customer = partnerDto;
                }
                base.Be.Create(dto);
                voucherTypeSrv.DoCodeConcurrent("ME28", dto);
            }
        }
        /// <summary>
        /// Same lock and validation as Create, but it does not reassign the customer.
        /// </summary>
        public override void Update(IntegralForStorageDTO dto)
        {
            lock (sLock)
            {
                dto.GetDynamicFieldValue("__old_dto__");
                SyncReferenceHelper.SyncReferenceProperty(dto, null);
                ValidateHelper.CheckVoucherDate(dto);
                CheckUpdate(dto);
                base.Be.Update(dto);
                voucherTypeSrv.DoCodeConcurrent("ME28", dto);
            }
        }

        /// <summary>
        /// Not locked. The audit check runs first, and the number is released through
        /// DoBreakNumberCode only after the delete succeeds.
        /// </summary>
        public override void Delete(IntegralForStorageDTO dto)
        {
            CheckDelete(dto);
            base.Be.Delete(dto);
            voucherTypeSrv.DoBreakNumberCode("ME28", dto);
        }



        /// <summary>
        /// Enforces three rules in turn, each throwing on failure. No other voucher may be
        /// unposted. No member may appear twice among non-deleted rows. Each non-deleted row must
        /// convert at least the last rule's FullIntegral.
        /// </summary>
        private void CheckUpdate(IntegralForStorageDTO dto)
        {

            //判断是否还有未审结的单据

            ValidateHelper.CheckVoucherDate(dto);
            SqlCommand dbSession = DBSessionFactory.getDBSession().Command as SqlCommand;
            if (dto.ID != null)
            {
                // Counts other vouchers whose poststate is null. Audit sets PostState, so no
                // second voucher can be saved while one is unaudited. For a new voucher (null ID),
                // any unposted voucher blocks it.
                dbSession.CommandText = "select count(0) from ME_IntegralForStorage where poststate is null and id <>'" + dto.ID.ToString().Replace("'", "''") + "'";
            }
            else
            {
                dbSession.CommandText = "select count(0) from ME_IntegralForStorage where poststate is null ";
            }

            if (System.Convert.ToInt32(dbSession.ExecuteScalar()) > 0)
            {
                throw new BusinessException("ME_IntegralForStorage_UpdateCheckREVoucher");
            }

            //检查会员是否重复
            IList<int> list = new List<int>();
            Dictionary<string, object> repeatDic = new Dictionary<string, object>();
            int iCount = 0;
            // Rows marked Deleted are ignored in both the duplicate and threshold checks.
            foreach (var detailDto in dto.ForStorageDetails)
            {
                if (detailDto.Status != DTOStatus.Deleted)
                {
                    if (repeatDic.ContainsKey(detailDto.Idmember.ToString()))
                    {
                        // Reports the clashing row's Code plus one. For example, member X on the
                        // rows with Code "0" and "2" reports 3. Code must parse as an integer.
                        list.Add(int.Parse(detailDto.Code) + 1);
                    }
                    else
                    {
                        repeatDic.Add(detailDto.Idmember.ToString(), null);
                    }
                    iCount++;
                }
            }
            if (list.Count > 0)
            {
                // All duplicate row numbers are reported together as one comma-joined argument.
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("ME_IntegralForStorage_UpdateCheck", string.Join(",", list.ToArray<int>()));
            }
            //判断转储值积分是否符合条件
            int iInvalideIntegralForStorage = 0;
            IMemberType imemberType = ServiceFactory.getService<IMemberType>();
            IList<object> memberytpeIdList = new List<object>();

            foreach (var detailDto in dto.ForStorageDetails)
            {
                if (detailDto.Status != DTOStatus.Deleted&&!memberytpeIdList.Contains(detailDto.Member.IdmemberType))
                {
                    memberytpeIdList.Add(detailDto.Member.IdmemberType);
                }
             }
            // Rules are looked up for the voucher's own date, as MemberChanged does with the date
            // passed in.
            IList<MemberTypeDTO> memberTypeListTmp = imemberType.FindListByVoucherDate(memberytpeIdList, dto.VoucherDate);
            Dictionary<object, IList<IntegralForStorageRuleDTO>> typeRuleDic = new Dictionary<object, IList<IntegralForStorageRuleDTO>>();
            foreach (MemberTypeDTO t in memberTypeListTmp)
            {
                typeRuleDic.Add(t.ID, t.IntegralForStorageRuleDetails);
            }

            foreach (var detailDto in dto.ForStorageDetails)
            {   
                if (detailDto.Status != DTOStatus.Deleted&&typeRuleDic.ContainsKey(detailDto.Member.IdmemberType))
                {
                    var list_RuleDTOs = typeRuleDic[detailDto.Member.IdmemberType];
                    // Rows whose type has no rules are not checked. A row fails when its converted
                    // points fall below the last rule's FullIntegral, the same threshold that ends
                    // GetForStorageIntegral.
                    if (list_RuleDTOs != null && list_RuleDTOs.Count > 0 && detailDto.ForStorageIntegral < list_RuleDTOs[list_RuleDTOs.Count - 1].FullIntegral)
                    {
                        iInvalideIntegralForStorage++;
                    }
                }
            }
            if (iInvalideIntegralForStorage > 0)
            {
                throw new BusinessException("ME_IntegralForStorage_UpdateCheckForStorageIntegral");
            }
        }


        /// <summary>
        /// Refusal applies only when the business uses an audit process and an auditor name is
        /// filled in. Whitespace-only names do not count.
        /// </summary>
        private void CheckDelete(IntegralForStorageDTO dto)
        {

            //已审核,不能删除
            if (base.HasAuditProcess && dto.Auditor != null && dto.Auditor.Trim().Length > 0)
            {
                throw new BusinessException("ME_IntegralForStorage_Delete");
            }
        }
        #endregion


        #region 审核


        /// <summary>
        /// Sets PostState to the "DocPostStates" value "01". This clears the voucher from
        /// CheckUpdate's unposted count. It then updates members before the base audit runs.
        /// </summary>
        public override void Audit(IntegralForStorageDTO dto)
        {

            //修改状态
            EnumItem enumValue = ServiceFactory.getService<EAP.Interface.IEnumService>().getEnumValue("DocPostStates", "01");
            dto.PostState = enumValue;
            //会员更改

            ParameterDTOByMember parameterDTOByMember = new ParameterDTOByMember();
            IMember memberI = ServiceFactory.getService<IMember>();
            // The voucher id is quote-escaped once and reused in every WHERE fragment below. Each
            // fragment joins member tables to this voucher's detail rows.
            string voucherIdLiteral = dto.ID.ToString().Replace("'", "''");
            parameterDTOByMember.DicMember.Add("SqlFrom", "AA_DR_Member inner join ME_IntegralForStorage_b b on AA_DR_Member.ID=b.idmember");
            parameterDTOByMember.DicMember.Add("SqlWhere", "b.idIntegralForStorageDTO='" + voucherIdLiteral + "'");
            parameterDTOByMember.DicMember.Add("MemberIntegralSqlFrom", "AA_DR_Member_Integral inner join ME_IntegralForStorage_b b on AA_DR_Member_Integral.idmember=b.idmember join AA_DR_MemberNew on AA_DR_Member_Integral.idmember=AA_DR_MemberNew.id");
            parameterDTOByMember.DicMember.Add("MemberIntegralSqlWhere", "b.idIntegralForStorageDTO='" + voucherIdLiteral + "'");
            // These entries give the balance changes. Points go down by each row's
            // forstorageintegral. Stored balance and converted-stored balance both go up by
            // forstorageamount.
            parameterDTOByMember.DicMember.Add("balanceintegral", "(-1*b.forstorageintegral)");
            parameterDTOByMember.DicMember.Add("MemberStorageSqlFrom", "AA_DR_Member_Storage inner join ME_IntegralForStorage_b b on AA_DR_Member_Storage.idmember=b.idmember join AA_DR_MemberNew on AA_DR_Member_Storage.idmember=AA_DR_MemberNew.id");
            parameterDTOByMember.DicMember.Add("MemberStorageSqlWhere", "b.idIntegralForStorageDTO='" + voucherIdLiteral + "'");
            parameterDTOByMember.DicMember.Add("balancestorage", "b.forstorageamount");
            parameterDTOByMember.DicMember.Add("balanceinteforstorage", "b.forstorageamount");
            var user = ServiceFactory.getService<EAP.Privilege.Interface.IUserService>().GetCurrentUser();
            Dictionary<string, string> dicMemberStorage = new Dictionary<string, string>();
            // Describes the stored-value log rows, one per detail line. Date, code and maker come
            // from the voucher header, and the amount from the line.
            dicMemberStorage.Add("SqlFrom", "ME_IntegralForStorage_b a inner join ME_IntegralForStorage b on a.idIntegralForStorageDTO=b.id inner join aa_dr_member member on a.idmember=member.id");
            dicMemberStorage.Add("SqlWhere", "b.id='" + voucherIdLiteral + "'");
            dicMemberStorage.Add("storagetype", "2123");
            dicMemberStorage.Add("createdate", "b.voucherdate");
            dicMemberStorage.Add("vouchercode", "b.code");
            dicMemberStorage.Add("storage", "a.forstorageamount");
            dicMemberStorage.Add("idmember", "a.idmember");
            dicMemberStorage.Add("maker", "b.maker");
            // The marketing organization comes from the current user at audit time, not from the
            // voucher.
            dicMemberStorage.Add("idmarketingOrgan", " " + user.IdMarketingOrgan + " ");
            dicMemberStorage.Add("idstore", "b.idstore");
            
            parameterDTOByMember.DicStorages.Add(dicMemberStorage);

            // Describes the points log rows in the same shape, carrying the converted points as
            // the change and a fixed reason text.
            parameterDTOByMember.DicIntegral.Add("SqlFrom", "ME_IntegralForStorage_b a inner join ME_IntegralForStorage b on a.idIntegralForStorageDTO=b.id inner join aa_dr_member member on a.idmember=member.id");
            parameterDTOByMember.DicIntegral.Add("SqlWhere", "b.id='" + voucherIdLiteral + "'");
            parameterDTOByMember.DicIntegral.Add("integraltype", "2118");
            parameterDTOByMember.DicIntegral.Add("createdate", "b.voucherdate");
            parameterDTOByMember.DicIntegral.Add("vouchercode", "b.code");
            parameterDTOByMember.DicIntegral.Add("integral", "(a.forstorageintegral)");
            parameterDTOByMember.DicIntegral.Add("idmember", "a.idmember");
            parameterDTOByMember.DicIntegral.Add("maker", "b.maker");
            parameterDTOByMember.DicIntegral.Add("integralChangeReason", "'转储值积分'");

            memberI.UpdateMemberForMemberRelate<IntegralForStorageDTO>(parameterDTOByMember, dto);

            base.Audit(dto);
        }

        #endregion


        /// <summary>
        /// Runs the given SQL as a scalar query. Returns true only when the result parses as an
        /// integer above zero. Null or non-integer results give false.
        /// </summary>
        public bool UMemberIsIntegralForStorage(string querySql)
        {
            object scalar = DBSessionFactory.getDBSession().executeScalar(querySql, false);

            if (scalar != null)
            {
                int count = 0;
                int.TryParse(scalar.ToString(), out count);
                if (count <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

    }
}
