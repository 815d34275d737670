/*
 * Fills the reference objects of project storage vouchers and their detail lines from the IDs they
 * store. The public override takes a new and an optional old voucher, checks NeedSyncReference,
 * and passes both in one list to the batch method. The batch method syncs store, person, service
 * package and member on the header, and loads the marketing organ directly when it is missing.
 * When withDetail is set it also syncs the project lines and the multi-settlement lines. Each sync
 * hands the base class a template DTO, the ID property name, the reference name and a select-field
 * list.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.ME.DTO;
using System;
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// 创建时带出数据获取
    /// </summary>
    public class ProjectStorageSysncReference : AbstractSyncReference
    {
        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail)
        {
            // The base pass runs first; the gate below only decides whether this class's extra
            // references are filled.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
            if (!NeedSyncReference(newDTO))
            {
                return;
            }
            // New and old vouchers go into one list, so each lookup below runs once for both.
            IList<DTO> projectStorageVoucherDTOList = new List<DTO>();
            if (newDTO != null) { projectStorageVoucherDTOList.Add(newDTO); }
            if (oldDTO != null) { projectStorageVoucherDTOList.Add(oldDTO); }

                SyncReferenceProperty(withDetail, projectStorageVoucherDTOList);
        }

        /// <summary>
        /// Voucher name passed to the voucher service when it resolves select fields for header
        /// references.
        /// </summary>
        private string StrVoucherName = "ProjectStorageVoucher";
        /// <summary>
        /// Both services are obtained when the instance is created, before any sync runs.
        /// </summary>
        private IVoucherService srv = ServiceFactory.getService<IVoucherService>();
        private IMember member = ServiceFactory.getService<IMember>();

        public void SyncReferenceProperty(bool withDetail, IList<DTO> projectStorageVoucherDTODTOList)
        {
            //主表
            string storeString = "Store";
            // Store, person and member start from a default field list from SelectFieldHelper. The
            // voucher name, the reference name and that default are then passed to the voucher
            // service, and its answer is the list actually used.
            string storeField = SelectFieldHelper.GetSelectField("StoreDefault");
            storeField = srv.GetSelectFields(this.StrVoucherName, storeString, storeField);
            base.SyncReferenceProperty(projectStorageVoucherDTODTOList, new StoreDTO(), "IdStore", storeString, storeField);

            string personString = "Person";
            string personField = SelectFieldHelper.GetSelectField("PersonDefault");
            personField = srv.GetSelectFields(this.StrVoucherName, personString, personField);
            // The literal Person equals personString, so this call uses the same reference name as
            // the lookup above.
            base.SyncReferenceProperty(projectStorageVoucherDTODTOList, new PersonDTO(), "idPerson", "Person", personField);

            string serviceClassString = "ServiceClass";
            // The service class is filled as a ServiceProjectPackageDTO from IdServiceClass, using
            // the fixed list from SelectFieldsByName rather than the voucher service.
            string serviceClassField = this.SelectFieldsByName(serviceClassString);
            base.SyncReferenceProperty(projectStorageVoucherDTODTOList, new ServiceProjectPackageDTO(), "IdServiceClass", serviceClassString, serviceClassField);

            string memberString = "Member";
            string memberField = SelectFieldHelper.GetSelectField("MemberDefault");
            memberField = srv.GetSelectFields(this.StrVoucherName, memberString, memberField);
            base.SyncReferenceProperty(projectStorageVoucherDTODTOList, new MemberDTO(), "IdMember", memberString, memberField);

            foreach (var dto in projectStorageVoucherDTODTOList)
            {
                // Every item must be a ProjectStorageVoucherDTO; with any other type the as cast
                // yields null and the next line throws.
                ProjectStorageVoucherDTO projectStorageVoucher = dto as ProjectStorageVoucherDTO;
                // The marketing organ is loaded by ID only when the object is absent and an ID is
                // set, so an organ that is already filled is kept.
                if (projectStorageVoucher.MarketingOrgan == null && projectStorageVoucher.IdMarketingOrgan != null)
                {
                    projectStorageVoucher.MarketingOrgan = this.FindMarket(projectStorageVoucher.IdMarketingOrgan.ToString());
                }
            }

            //明细表
            if (withDetail)
            {
                IList<DTO> projectList = new List<DTO>();
                IList<DTO> mutiSettleList = new List<DTO>();
                foreach (var dto in projectStorageVoucherDTODTOList)
                {
                    ProjectStorageVoucherDTO projectStorageVoucher = dto as ProjectStorageVoucherDTO;
                    //明细表1
                    foreach (ProjectStorageVoucherProjectDetailDTO sotrageProjectSubDTO in projectStorageVoucher.Details)
                    {
                        projectList.Add(sotrageProjectSubDTO);
                    }
                    // The first line carries the MESyncFlagForCount dynamic field only while the
                    // sync runs, and it is removed right after. With no lines the flag is neither
                    // set nor removed.
                    if (projectList.Count >= 1) projectList[0].SetDynamicFieldValue("MESyncFlagForCount", 0x258);
                    // A call with only a list resolves to the override below, which fills service
                    // project and person on each line.
                    this.SyncReferenceProperty(projectList);
                    if (projectList.Count >= 1) projectList[0].RemoveDynamicFieldValue("MESyncFlagForCount");

                    //明细表4
                    foreach (ProjectStorageVoucherMutiSettleDetailDTO sotrageMutiSettleSubDTO in projectStorageVoucher.StorageMutiSettleDetails)
                    {
                        mutiSettleList.Add(sotrageMutiSettleSubDTO);
                    }
                    if (mutiSettleList.Count >= 1) mutiSettleList[0].SetDynamicFieldValue("MESyncFlagForCount", 0x258);
                    // Multi-settlement lines get settlement style and bank account filled, with
                    // the same flag handling as the project lines.
                    this.SyncReferenceMutiSettleProperty(mutiSettleList);
                    if (mutiSettleList.Count >= 1) mutiSettleList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                }
            }
        }

        /// <summary>
        /// Overrides the base list sync for project detail lines. It fills ServiceProject from
        /// IdServiceProject, then Person from IdPerson, both with fixed field lists.
        /// </summary>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            string projectString = "ServiceProject";
            string projectField = this.SelectFieldsByName(projectString);
            base.SyncReferenceProperty(dtoList, new ServiceProjectDTO(), "IdServiceProject", projectString, projectField);
            string personString = "Person";
            string personField = this.SelectFieldsByName(personString);
            base.SyncReferenceProperty(dtoList, new PersonDTO(), "IdPerson", personString, personField);
        }

        /// <summary>
        /// Fills inventory and unit on lines that carry IdInventory and IdUnit.
        /// </summary>
        public void SyncReferenceGoodProperty(IList<DTO> dtoList)
        {
            string invnetoryString = "Inventory";
            string invnetoryField = this.SelectFieldsByName(invnetoryString);
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "IdInventory", invnetoryString, invnetoryField);

            string unitString = "Unit";
            string unitField = this.SelectFieldsByName(unitString);
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "IdUnit", unitString, unitField);

        }
        /// <summary>
        /// Fills only the person, on lines that carry IdPerson.
        /// </summary>
        public void SyncReferenceCommissionProperty(IList<DTO> dtoList)
        {
            string personString = "Person";
            string personField = this.SelectFieldsByName(personString);
            base.SyncReferenceProperty(dtoList, new PersonDTO(), "IdPerson", personString, personField);
        }
        //多结算方式
        public void SyncReferenceMutiSettleProperty(IList<DTO> dtoList)
        {
            // The property names IdsettleStyle and IdbankAccount are passed exactly as written
            // here.
            string settleStyleString = "SettleStyle";
            string settleStyleField = this.SelectFieldsByName(settleStyleString);
            base.SyncReferenceProperty(dtoList, new SettleStyleDTO(), "IdsettleStyle", settleStyleString, settleStyleField);
            string bankAccountString = "BankAccount";
            string bankAccountField = this.SelectFieldsByName(bankAccountString);
            base.SyncReferenceProperty(dtoList, new BankAccountDTO(), "IdbankAccount", bankAccountString, bankAccountField);
        }


        /// <summary>
        /// Maps a reference name to its fixed select-field list. Each list is the DTO name with
        /// chosen properties in braces, and Member, IntegralMember and MemberType add navigation
        /// paths with their own braces. Every name this class passes in has a case.
        /// </summary>
        private string SelectFieldsByName(string FieldsName)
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
                    return "PersonDTO.{ID,Code,Name}";
                case "Unit":
                    return "UnitDTO.{ID,Code,Name}";
                case "Inventory":
                    return "InventoryDTO.{ID,Code,Name}";
                case "ServiceProject":
                    return "ServiceProjectDTO.{ID,Code,Name,IdInventory}";
                case "ServiceClass":
                    return "ServiceProjectPackageDTO.{ID,Code,Name,Price,ValidPeriod,IsLimit,Disabled}";

                // Any other name throws a bare Exception with no message, so a new reference name
                // needs its own case here.
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Loads one marketing organ by its ID text; the as cast gives null if the persister
        /// returns another type.
        /// </summary>
        private MarketingOrganDTO FindMarket(string idMarketingOrgan)
        {
            NewDTOPersister persister = new NewDTOPersister();
            return persister.SearchByID(new MarketingOrganDTO(), idMarketingOrgan) as MarketingOrganDTO;
        }

    }
}
