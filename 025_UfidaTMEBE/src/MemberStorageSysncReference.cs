/*
 * Fills the reference properties of member balance DTOs by loading related Store, Person, Member,
 * MemberType, BankAccount and SettleStyle objects through the base AbstractSyncReference helpers.
 * When asked, it does the same for their detail and multi-currency settlement rows. The two-DTO
 * entry point runs the base sync, checks NeedSyncReference, then passes the new and old DTOs as
 * one list to the list overload. That overload fills header references, decrypts and reformats the
 * linked member's balance, and loads a missing marketing organ. With withDetail set it also walks
 * StorageDetails and StorageMutiSettleDetails, and field lists come from the voucher service or
 * from the fixed strings in SelectFieldsByName.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.ME.DTO;
using System;
using System.Collections.Generic;


namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// 用于同步余额与余额明细表的信息。
    /// </summary>
    public class MemberStorageSysncReference : AbstractSyncReference
    {
        /// <summary>
        /// Both services are resolved when the instance is constructed and shared by every call on
        /// it: srv adjusts field lists per voucher path, and member decrypts stored balances.
        /// </summary>
        IVoucherService srv = ServiceFactory.getService<IVoucherService>();
        IMember member = ServiceFactory.getService<IMember>();
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            // The base sync runs before the NeedSyncReference check, so it still runs when the
            // balance-specific work below is skipped.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);

            if (!NeedSyncReference(newDTO))
                return;

            // Either DTO may be null and only non-null ones are added, so the list holds zero, one
            // or two entries.
            List<DTO> list = new List<DTO>();
            if (newDTO != null)
                list.Add(newDTO);
            if (oldDTO != null)
                list.Add(oldDTO);
            SyncReferenceProperty(withDetail, list);
        }

        /// <summary>
        /// Each reference pass takes a default field list and lets the voucher service adjust it
        /// for the MemberStorage voucher and the given property path. It then fills the property
        /// named in the fourth argument from the id column named in the third. Member and
        /// IntegralMember start from the same MemberDefault list but are adjusted under different
        /// paths. The loops below cast every element to MemberStorageDTO, so the list must hold
        /// only that type.
        /// </summary>
        public void SyncReferenceProperty(bool withDetail, IList<DTO> memberStorageDTOList)
        {
            //门店
            string name0 = "Store";
            var selectFields0 = SelectFieldHelper.GetSelectField("StoreDefault");
            selectFields0 = srv.GetSelectFields("MemberStorage", "Store", selectFields0);
            SyncReferenceProperty(memberStorageDTOList, new StoreDTO(), "idstore", name0, selectFields0);
            //营销人员
            string name1 = "Person";
            var selectFields1 = SelectFieldHelper.GetSelectField("PersonDefault");
            selectFields1 = srv.GetSelectFields("MemberStorage", "Person", selectFields1);
            SyncReferenceProperty(memberStorageDTOList, new PersonDTO(), "idPerson", name1, selectFields1);
            //会员 
            string name2 = "Member";
            var selectFields2 = SelectFieldHelper.GetSelectField("MemberDefault");
            selectFields2 = srv.GetSelectFields("MemberStorage", "Member", selectFields2);
            SyncReferenceProperty(memberStorageDTOList, new MemberDTO(), "idmember", name2, selectFields2);
            //关联会员
            string name3 = "IntegralMember";
            var selectFields3 = SelectFieldHelper.GetSelectField("MemberDefault");
            selectFields3 = srv.GetSelectFields("MemberStorage", "IntegralMember", selectFields3);
            SyncReferenceProperty(memberStorageDTOList, new MemberDTO(), "idintegralmember", name3, selectFields3);
            // Runs after the four passes, so IntegralMember is already loaded when its balance is
            // read.
            foreach (MemberStorageDTO dto in memberStorageDTOList)
            {
                if (dto.IntegralMember != null)
                {
                    // The stored balance is decrypted, parsed as a decimal and written back with
                    // two decimals; for example, a decrypted 12.5 becomes 12.50.
                    dto.IntegralMember.BalanceStorage = Convert.ToDecimal(member.DecryptString(dto.IntegralMember.BalanceStorage)).ToString("0.00");
                }
                // The organ is looked up only when the object is missing and its id is set, so an
                // organ that is already loaded is kept.
                if (dto.MarketingOrgan == null && dto.IdmarketingOrgan != null)
                {
                    dto.MarketingOrgan = FindMarket(dto.IdmarketingOrgan.ToString());
                }
            }
            //如果withDetail是true 需要
            if (withDetail)
            {
                // Both lists are created once, before the loop over balance DTOs, and are not
                // cleared inside it.
                IList<DTO> memberstorageDetailDTOList = new List<DTO>();
                //余额付款、充值多币种明细
                IList<DTO> mutisettlememberstorageDetailDTOList = new List<DTO>();
                //基础数据.会员.余额 DataTable.MemberStorage  
                //基础数据.会员.余额明细 DataTable.MemberStorageDetail
                //基础数据.会员.余额付款、充值多币种明细 DataTable.MemberStorageMutiSettleDetail
                foreach (MemberStorageDTO memberstoragedto in memberStorageDTOList)
                {
                    //基础数据.会员.余额明细 DataTable.MemberStorageDetail
                    foreach (MemberStorageDetailDTO memberstorageDetailDTO in memberstoragedto.StorageDetails)
                    {
                        memberstorageDetailDTOList.Add(memberstorageDetailDTO);
                    }

                    // The first detail carries the dynamic field MESyncFlagForCount = 600 only
                    // while the sync call runs, and the field is removed right after. The Count
                    // checks skip both steps when the list is empty.
                    if (memberstorageDetailDTOList.Count >= 1)
                        memberstorageDetailDTOList[0].SetDynamicFieldValue("MESyncFlagForCount", 600);
                    SyncReferenceProperty(memberstorageDetailDTOList);
                    if (memberstorageDetailDTOList.Count >= 1)
                        memberstorageDetailDTOList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                    //基础数据.会员.余额付款、充值多币种明细 DataTable.MemberStorageMutiSettleDetail
                    foreach (MemberStorageMutiSettleDetailDTO mutisettlememberstoragedto in memberstoragedto.StorageMutiSettleDetails)
                    {
                        mutisettlememberstorageDetailDTOList.Add(mutisettlememberstoragedto);
                    }
                    if (mutisettlememberstorageDetailDTOList.Count >= 1)
                        mutisettlememberstorageDetailDTOList[0].SetDynamicFieldValue("MESyncFlagForCount", 600);
                    // Uses the same temporary flag pattern as the storage details, here for the
                    // settlement rows before they get their bank account and settle style
                    // references.
                    SyncMutiSettleReferenceProperty(mutisettlememberstorageDetailDTOList);
                    if (mutisettlememberstorageDetailDTOList.Count >= 1)
                        mutisettlememberstorageDetailDTOList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                }
            }
        }
       
        /// <summary>
        /// 会员余额明同步
        /// </summary>
        /// <param name="dtoList">会员余额DTO列表</param>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            //会员
            string name1 = "Member";
            // Handles storage detail rows, and every element is cast to MemberStorageDetailDTO.
            // The member field list joins the service-adjusted list for StorageDetails.Member with
            // the fixed Member list from SelectFieldsByName.
            var selectFields1 = SelectFieldHelper.GetSelectField("MemberDefault");
            selectFields1 = srv.GetSelectFields("MemberStorage", "StorageDetails.Member", selectFields1);//这是为了和余额保证一致 避免出现同一页面里明细和单据会员的内容不一致
            selectFields1 += "," + SelectFieldsByName(name1);
            SyncReferenceProperty(dtoList, new MemberDTO(), "idmember", name1, selectFields1);
            foreach (MemberStorageDetailDTO dto in dtoList)
            {
                // Null or empty stored balances are left unchanged. Otherwise the decrypted text
                // replaces the stored value, and an empty decryption result is written as "0".
                if (dto.Member != null && !string.IsNullOrEmpty(dto.Member.BalanceStorage))
                {
                    dto.Member.BalanceStorage = member.DecryptString(dto.Member.BalanceStorage) == string.Empty ? "0" : member.DecryptString(dto.Member.BalanceStorage);
                }
            }
            //会员等级
            string name3 = "MemberType";
            string selectFields3 = SelectFieldsByName(name3);
            SyncReferenceProperty(dtoList, new MemberTypeDTO(), "idmembertype", name3, selectFields3);
            //变更前会员等级
            string name2 = "MemberType";
            string selectFields2 = SelectFieldsByName(name2);
            // MemberType and MemberTypeBefore share one field list but read different id columns,
            // idmembertype and idmembertypebefore.
            SyncReferenceProperty(dtoList, new MemberTypeDTO(), "idmembertypebefore", "MemberTypeBefore", selectFields2);
            //人员
            string name5 = "Person";
            var selectFields5 = SelectFieldsByName(name5);
            SyncReferenceProperty(dtoList, new PersonDTO(), "idperson", "Person", selectFields5);

        }

        /// <summary>
        /// 会员余额同步
        /// </summary>
        /// <param name="dtoList">会员余额DTO列表</param>
        public void SyncMutiSettleReferenceProperty(IList<DTO> dtoList)
        {
            //账户.银行账户
            string name0 = "BankAccount";
            // Settlement rows get only a bank account and a settle style, each with its fixed
            // field list from SelectFieldsByName.
            string selectFields0 = SelectFieldsByName(name0);
            SyncReferenceProperty(dtoList, new BankAccountDTO(), "idbankaccount", name0, selectFields0);

            //结算方式
            string name1 = "SettleStyle";
            string selectFields1 = SelectFieldsByName(name1);
            SyncReferenceProperty(dtoList, new SettleStyleDTO(), "idsettlestyle", name1, selectFields1);
        }


        /// <summary>
        /// Maps a reference name to a fixed select string of the form DTO.{fields}, followed by
        /// nested paths such as MemberDTO.MemberType.{...}. Any name not listed throws a plain
        /// Exception, so callers must pass one of these keys. The IntegralMember list is a shorter
        /// form of Member that keeps only the MemberType sub-path.
        /// </summary>
        private String SelectFieldsByName(string FieldsName)
        {
            switch (FieldsName)
            {
                case "Member":
                    return "MemberDTO.{CreatedTime,iddistrict,idmemberType,idpartner,idpartnerClass,idperson,idsourceVoucherType,idstore,MSN,QQ,Memo,Code,BirthDate,StorageTimes,BalanceStorage,Email,Ts,UpdatedBy,CardCode,MemberState,BalanceInteForStorage,BalanceIntegral,BalanceTotalStorage,TotalStorage,TotalIntegral,TotalConsumTimes,TotalAmount,Telephone,Password,Nation,Name,OpenStorage,OpenIntegral,OpenConsumTimes,OpenAmount,EffectiveDate,ExpirationDate,SequenceNumber,Address,Sex,Mobilephone,ZipCode,ImageFile,IdentificationCode,IdentificationType,Post,Occupation,CardPrintDate,IsWritedCard,ID,Shorthand,LogoutBalanceStorage,IsAutoPartner,LastConsumDateidmarketingOrgan,IsModifiedCode,priuserdefnvc1,priuserdefdecm1,priuserdefnvc2,priuserdefdecm2,priuserdefnvc3,priuserdefdecm3,priuserdefnvc4,priuserdefdecm4,priuserdefnvc5,priuserdefdecm5},MemberDTO.MemberType.{ID,Code,Name,GeneraIIntegral,GeneralAmount},MemberDTO.Store.{ID,Code,Name},MemberDTO.PartnerClass.{ID,Code,Name},MemberDTO.Person.{ID,Code,Name},MemberDTO.District.{ID,Code,Name},MemberDTO.Partner.{ID,Code,Name},MemberDTO.MemberState.{ID,Code,Name},MemberDTO.Sex.{ID,Code,Name},MemberDTO.Nation.{ID,Code,Name},MemberDTO.IdentificationType.{ID,Code,Name}";
                case "Store":
                    return "StoreDTO.{CreatedTime,idcustomer,iddepartment,iddistrict,idmarketingOrgan,idperson,idsettlementCustomer,idwarehouse,Memo,Code,BranchDistributionWay,Ts,UpdatedBy,CashShieldNum,IsDeductionForePost,Address,Telephone,Abbreviation,StoreType,Name,CheckAddress,idReceiveSettleStyle,SequenceNumber,Disabled,ID,Shorthand}";
                case "BankAccount":
                    return "BankAccountDTO.{ID,Code,Name,idcurrency,NewBalance,Disabled}";
                case "SettleStyle":
                    return "SettleStyleDTO.{ID,Code,Name}";
                case "MemberType":
                    return "MemberTypeDTO.{CreatedTime,idparent,BottomAmount,Code,InitPassword,IsStorage,Ts,UpdatedBy,MemberBirthdayInteMulti,MemberBirthdayType,IsIntegral,IntegralType,InId,OnlyInitPriceIntegral,CardType,CanOverAmount,Name,InitIntegral,IsEndNode,IsSystem,SequenceNumber,GeneraIIntegral,GeneralAmount,GeneralDiscountRate,NewproIntegral,NewproAmount,NewproDiscountRate,IsTuesday,WeekDayInteMulti,IsSaturday,IsSunday,IsWednesday,IsThursday,IsFriday,IsMonday,IsNeedPwd,ValidityPeriod,IsDiscount,DiscountType,ID},MemberTypeDTO.CardType.{ID,Code,Name},MemberTypeDTO.DiscountType.{ID,Code,Name},MemberTypeDTO.MemberBirthdayType.{ID,Code,Name},MemberTypeDTO.IntegralType.{ID,Code,Name}";
                case "IntegralMember":
                    return "MemberDTO.{CreatedTime,iddistrict,idmemberType,idpartner,idpartnerClass,idperson,idsourceVoucherType,idstore,MSN,QQ,Memo,Code,BirthDate,StorageTimes,BalanceStorage,Email,Ts,UpdatedBy,CardCode,MemberState,BalanceInteForStorage,BalanceIntegral,BalanceTotalStorage,TotalStorage,TotalIntegral,TotalConsumTimes,TotalAmount,Telephone,Password,Nation,Name,OpenStorage,OpenIntegral,OpenConsumTimes,OpenAmount,EffectiveDate,ExpirationDate,SequenceNumber,Address,Sex,Mobilephone,ZipCode,ImageFile,IdentificationCode,IdentificationType,Post,Occupation,CardPrintDate,IsWritedCard,ID,Shorthand,LogoutBalanceStorage,IsAutoPartner,LastConsumDate},MemberDTO.MemberType.{ID,Code,Name,GeneraIIntegral,GeneralAmount}";
                case "Person":
                    return "Person.{ID,Code,Name}";
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Loads a MarketingOrganDTO by id through NewDTOPersister.SearchByID. For the id "1" the
        /// current user's data source is read from TPContext first, but the lookup is the same in
        /// every case.
        /// </summary>
        private MarketingOrganDTO FindMarket(string idMarketingOrgan)
        {
            NewDTOPersister db = new NewDTOPersister();
            if (idMarketingOrgan.ToUpper() == "1")
            {
                string UserCode = string.Empty, Datasource = string.Empty;
                Ufida.T.EAP.DataStruct.Context.TPContext context = Ufida.T.EAP.DataStruct.Context.TPContext.Current;
                var UserInfo = context.User as Ufida.T.EAP.DataStruct.Context.UserInfo;
                Datasource = UserInfo.DataSource;
            }
            return db.SearchByID(new MarketingOrganDTO(), idMarketingOrgan) as MarketingOrganDTO;
        }

    }
}
