/*
 * Declares five entity classes. Each one binds BusinessEntityTemplate to the matching sales
 * promotion DTO type and adds nothing but an empty public constructor, so all behavior comes from
 * the template base class.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;

using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.PR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.PR.BE
{
	using DTO = Ufida.T.EAP.Domains.DTO;

	public class SalesPromotionSysncReference: AbstractSyncReference
	{
        public override void SyncReferenceProperty(EAP.Domains.DTO newDTO, EAP.Domains.DTO oldDTO, bool withDetail)
        {
            // The base class syncs the header DTOs themselves before this class decides whether
            // the child rows need work.
            base.SyncReferenceProperty(newDTO, oldDTO, withDetail);
			// The early return is decided by newDTO alone. When it fires, no child row of oldDTO
			// is synced either.
			if (!this.NeedSyncReference( newDTO ))
            {
                return;
            }

			// Holds the header DTOs whose children are collected, new first and then old. A null
			// argument is simply left out, so either one may be null.
			IList<DTO> salePromotionDTOList = new List<DTO>();
            if (newDTO != null)
            {
                salePromotionDTOList.Add(newDTO);
            }
			if(oldDTO != null)
			{
				salePromotionDTOList.Add(oldDTO);
			}
            // Without withDetail only the header-level sync in the base call above runs.
            if(withDetail)
			{
                IList<DTO> tmpdetails = new List<DTO>();//明细
                IList<DTO> tmpMultDetails = new List<DTO>();//复合促销
                IList<DTO> tmpSubsDetails = new List<DTO>();//替换组
                IList<DTO> tmpStores = new List<DTO>();//商店
                IList<DTO> cust = new List<DTO>();//参与客户
                IList<DTO> tmpMemberTypes = new List<DTO>();//会员类型

                // Every item is cast to SalesPromotionDTO, so both arguments must be sales
                // promotions or the loop throws InvalidCastException.
                foreach (SalesPromotionDTO j in salePromotionDTOList)
                {
                    // The compound rows hang under each detail row rather than under the header,
                    // so they are gathered in a nested loop over d.MultDetails.
                    foreach (SalesPromotionDetailDTO d in j.Details)
                    {
                        tmpdetails.Add(d);
                        foreach (SalesPromotionMultDetailDTO sub in d.MultDetails)
                        {
                            tmpMultDetails.Add(sub);
                        }
                    }
                    foreach (SalesPromotionSubsDetailDTO subs in j.SubsDetails)
                    {
                        tmpSubsDetails.Add(subs);
                    }
                    foreach (SalesPromotionStoreDTO store in j.Stores)
                    {
                        tmpStores.Add(store);
                    }
                    foreach (SalesPromotionCustomerDTO c in j.Customers)
                    {
                        cust.Add(c);
                    }
                    foreach (SalesPromotionMemberTypeDTO mbt in j.MemberTypes)
                    {
                        tmpMemberTypes.Add(mbt);
                    }
                    // The six per-kind lists are declared outside this loop and are never cleared.
                    // With both new and old DTOs present, the second pass re-syncs newDTO's
                    // children together with oldDTO's. Example: new has 2 details and old has 3,
                    // so the detail sync runs once on 2 rows and then on 5.
                    if (tmpdetails.Count >= 1)
                        tmpdetails[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForDetail(tmpdetails);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "Detail");
                    }

                    if (tmpdetails.Count >= 1)
                        tmpdetails[0].RemoveDynamicFieldValue("PRSyncFlagForCount");
                    // Compound detail rows get the same flag, sync and cleanup sequence as the
                    // detail rows above.
                    if (tmpMultDetails.Count >= 1)
                        tmpMultDetails[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForMult(tmpMultDetails);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "Mult");
                    }
                    if (tmpMultDetails.Count >= 1)
                        tmpMultDetails[0].RemoveDynamicFieldValue("PRSyncFlagForCount");
                    
                    // The SubsDetails rows follow the same pattern but sync only Inventory and
                    // Unit, not InventoryClass.
                    if (tmpSubsDetails.Count >= 1)
                        tmpSubsDetails[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForSubs(tmpSubsDetails);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "Subs");
                    }
                    if (tmpSubsDetails.Count >= 1)
                        tmpSubsDetails[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

                    if (tmpStores.Count >= 1)
                        tmpStores[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForStore(tmpStores);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "Store");
                    }
                    if (tmpStores.Count >= 1)
                        tmpStores[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

                    // Customer rows go through SyncReferencePropertyForCustomer, which starts with
                    // a shared PRComm helper before the base calls.
                    if (cust.Count >= 1)
                        cust[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForCustomer(cust);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "Customer");
                    }
                    if (cust.Count >= 1)
                        cust[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

                    // Member type rows need a single reference lookup, MemberType, keyed by
                    // Idmembertype.
                    if (tmpMemberTypes.Count >= 1)
                        tmpMemberTypes[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                    try
                    {
                        this.SyncReferencePropertyForMemberType(tmpMemberTypes);
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException)
                    {
                        newDTO.SetFieldValue("ErrorProperty", "MemberType");
                    }
                    if (tmpMemberTypes.Count >= 1)
                        tmpMemberTypes[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

                }
			}
        }

        /// <summary>
        /// Syncs the Inventory and InventoryClass references on detail rows, copies each row's
        /// class InId into Inid, and then fills units at two levels.
        /// </summary>
        public void SyncReferencePropertyForDetail(IList<DTO> dtoList)
        {
            string tmpRefName = "Inventory";
            string inventoryField = SelectFieldHelper.GetSelectField("InventoryDefault");
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "Idinventory", tmpRefName, inventoryField);

            string tmpInventoryClassRefName = "InventoryClass";
            string inventoryClassField = SelectFieldHelper.GetSelectField("InventoryClassDefault");
            base.SyncReferenceProperty(dtoList, new InventoryClassDTO(), "Idinventoryclass", tmpInventoryClassRefName, inventoryClassField);



            IList<DTO> inventoryDtoList = new List<DTO>();
            // This loop runs after both reference calls above, so it reads whatever Inventory and
            // InventoryClass those calls left on each row. Rows whose references are still null
            // are skipped.
            foreach (SalesPromotionDetailDTO qd in dtoList)
            {
                if (qd.Inventory != null)
                {
                    inventoryDtoList.Add(qd.Inventory);
                }
                if (qd.InventoryClass != null) {
                    // Inid is copied from the referenced class only when one is present. Otherwise
                    // the row keeps its existing Inid.
                    qd.Inid = qd.InventoryClass.InId;
                }

            }
            string tmpUnitRefName = "Unit";
            string unitField = SelectFieldHelper.GetSelectField("UnitDefault");

            // The first unit pass fills Unit on the referenced inventory DTOs and is wrapped with
            // the same temporary flag used by the caller.
            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
            base.SyncReferenceProperty(inventoryDtoList, new UnitDTO(), "Idunit", tmpUnitRefName, unitField);
            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

            string tmpUnitRefName2 = "Unit";
            string unitField2 = SelectFieldHelper.GetSelectField("UnitDefault");
            // The second unit pass fills Unit on the detail rows themselves from their own Idunit.
            // It is separate from the inventory's unit filled just above.
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "Idunit", tmpUnitRefName2, unitField2);


        }
        /// <summary>
        /// Runs the same steps as SyncReferencePropertyForDetail, but on
        /// SalesPromotionMultDetailDTO rows, so every item in dtoList must be of that type.
        /// </summary>
        public void SyncReferencePropertyForMult(IList<DTO> dtoList)
        {
            string tmpRefName = "Inventory";
            string inventoryField = SelectFieldHelper.GetSelectField("InventoryDefault");
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "Idinventory", tmpRefName, inventoryField);

            string tmpInventoryClassRefName = "InventoryClass";
            string inventoryClassField = SelectFieldHelper.GetSelectField("InventoryClassDefault");
            base.SyncReferenceProperty(dtoList, new InventoryClassDTO(), "Idinventoryclass", tmpInventoryClassRefName, inventoryClassField);



            IList<DTO> inventoryDtoList = new List<DTO>();
            foreach (SalesPromotionMultDetailDTO qd in dtoList)
            {
                if (qd.Inventory != null)
                {
                    inventoryDtoList.Add(qd.Inventory);
                }
                if (qd.InventoryClass != null)
                {
                    qd.Inid = qd.InventoryClass.InId;
                }

            }
            string tmpUnitRefName = "Unit";
            string unitField = SelectFieldHelper.GetSelectField("UnitDefault");

            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
            base.SyncReferenceProperty(inventoryDtoList, new UnitDTO(), "Idunit", tmpUnitRefName, unitField);
            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

            string tmpUnitRefName2 = "Unit";
            string unitField2 = SelectFieldHelper.GetSelectField("UnitDefault");
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "Idunit", tmpUnitRefName2, unitField2);

        }
        /// <summary>
        /// Substitution rows have no inventory class. This method syncs only Inventory, the
        /// inventory DTOs' Unit and the rows' own Unit.
        /// </summary>
        public void SyncReferencePropertyForSubs(IList<DTO> dtoList)
        {
            string tmpRefName = "Inventory";
            string inventoryField = SelectFieldHelper.GetSelectField("InventoryDefault");
            base.SyncReferenceProperty(dtoList, new InventoryDTO(), "Idinventory", tmpRefName, inventoryField);

            IList<DTO> inventoryDtoList = new List<DTO>();
            foreach (SalesPromotionSubsDetailDTO qd in dtoList)
            {
                if (qd.Inventory != null)
                {
                    inventoryDtoList.Add(qd.Inventory);
                }
            }
            string tmpUnitRefName = "Unit";
            string unitField = SelectFieldHelper.GetSelectField("UnitDefault");

            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
            base.SyncReferenceProperty(inventoryDtoList, new UnitDTO(), "Idunit", tmpUnitRefName, unitField);
            if (inventoryDtoList.Count >= 1)
                inventoryDtoList[0].RemoveDynamicFieldValue("PRSyncFlagForCount");

            string tmpUnitRefName2 = "Unit";
            string unitField2 = SelectFieldHelper.GetSelectField("UnitDefault");
            base.SyncReferenceProperty(dtoList, new UnitDTO(), "Idunit", tmpUnitRefName2, unitField2);
        }
        /// <summary>
        /// Store rows need three lookups: the store, its department and its district. The district
        /// uses field selection from DefaultSelectField rather than SelectFieldHelper.
        /// </summary>
        public void SyncReferencePropertyForStore(IList<DTO> dtoList) 
        {
            string tmpRefName = "Store";
            string storeField = SelectFieldHelper.GetSelectField("StoreDefault");
            base.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.StoreDTO(), "Idstore", tmpRefName, storeField);

            base.SyncReferenceProperty(dtoList, new DepartmentDTO(), "Iddepartment", "Department", SelectFieldHelper.GetSelectField("DepartmentDefault"));
            

            var selectField = new DefaultSelectField().GetSelectField("DistrictDTO");
            base.SyncReferenceProperty(dtoList, new DistrictDTO(), "Iddistrict", "District", selectField);

        }

        /// <summary>
        /// Customer rows are first passed as a typed list to
        /// PRComm.SyncCustomerReferenceProperties. Then each customer's mobile phone and contact
        /// are taken from its addresses, and the class, department, person and district references
        /// are synced.
        /// </summary>
        public void SyncReferencePropertyForCustomer(IList<DTO> dtoList) 
        {
            var partnerList = new List<SalesPromotionCustomerDTO>();
            // Every item is cast to SalesPromotionCustomerDTO, so a row of any other type throws
            // here before any sync runs.
            foreach (var obj in dtoList)
            { 
                partnerList.Add((SalesPromotionCustomerDTO)obj);
            } 
       
           
            PRComm.SyncCustomerReferenceProperties(partnerList);
            if (dtoList != null)
            {
                if (dtoList.Count > 0)
                {
                    foreach (SalesPromotionCustomerDTO customerRef in dtoList)
                    {
                        if (customerRef != null)
                        {
                            if (customerRef.Customer != null)
                            {
                                if (customerRef.Customer.PartnerAddresDTOs != null)
                                {
                                    if (customerRef.Customer.PartnerAddresDTOs.Count > 0)
                                    {
                                        // The first address with a non-empty MobilePhone wins.
                                        // Example: with addresses whose phones are null, "" and a
                                        // real number, the third address supplies both MobilePhone
                                        // and Contact, and later addresses are ignored.
                                        foreach (var partnerAddress in customerRef.Customer.PartnerAddresDTOs)
                                        {
                                            if (partnerAddress.MobilePhone != null)
                                            {
                                                if (partnerAddress.MobilePhone.Length > 0)
                                                {
                                                    customerRef.Customer.MobilePhone = partnerAddress.MobilePhone;
                                                    customerRef.Customer.Contact = partnerAddress.Contact;
                                                   
                                                    // The break leaves only the address loop, so the
                                                    // next customer row is still processed. If no
                                                    // address has a phone, the customer's current
                                                    // MobilePhone and Contact stay as they are.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                               
                            }
                           
                        }
                       
                    }
                }
               
            }
          
           
            var selectField = new DefaultSelectField().GetSelectField("PartnerClassDTO");
            // The class reference is looked up as a PartnerClassDTO keyed by IdcustomerClass and
            // written to CustomerClass.
            base.SyncReferenceProperty(dtoList, new PartnerClassDTO(), "IdcustomerClass", "CustomerClass", selectField);

            base.SyncReferenceProperty(dtoList, new DepartmentDTO(), "Iddepartment", "Department", SelectFieldHelper.GetSelectField("DepartmentDefault"));
 
            base.SyncReferenceProperty(dtoList, new PersonDTO(), "Idperson", "Person", SelectFieldHelper.GetSelectField("PersonDefault"));

            var dSelectField = new DefaultSelectField().GetSelectField("DistrictDTO");
            base.SyncReferenceProperty(dtoList, new DistrictDTO(), "Iddistrict", "District", dSelectField);
        }

        /// <summary>
        /// Member type rows carry a single reference, filled from Idmembertype into MemberType
        /// using the default member type field selection.
        /// </summary>
        public void SyncReferencePropertyForMemberType(IList<DTO> dtoList) 
        {
            string tmpRefName = "MemberType";
            string MemberTypeRefField = SelectFieldHelper.GetSelectField("MemberTypeDefault");
            base.SyncReferenceProperty(dtoList, new Ufida.T.AA.DR.DTO.MemberTypeDTO(), "Idmembertype", tmpRefName, MemberTypeRefField);
        }

		/// <summary>
		/// The service is resolved from ServiceFactory by the field initializer each time an
		/// instance of this class is created.
		/// </summary>
		private Ufida.T.EAP.Interface.IVoucherService srv = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Interface.IVoucherService>();		
	}
}
