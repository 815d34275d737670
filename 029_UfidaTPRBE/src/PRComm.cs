/*
 * Static helpers that fill reference properties such as inventory, unit, store, customer,
 * department, person and member type on sales promotion DTO lists. Each method copies its typed
 * list into an IList<DTO>, picks a select-field string or DefaultSelectField object, and hands
 * both to a new AbstractSyncReference together with the referenced DTO type, the row's ID field
 * name and the target property name. The dictionary overload chains several such syncs, and its
 * unit steps read the Inventory that its first step is asked to fill. Customer syncing also loads
 * address contacts straight from AA_PartnerAddress. Inventory unit price lists are loaded in
 * batches through an OQL search.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.PR.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.DR.Base;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
namespace Ufida.T.PR.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    public class PRComm
    {
        /// <summary>
        /// DTOType is a sample instance of the referenced type, passed on as is; IDFiledName names
        /// the ID field on each row and PropertyName the property to fill.
        /// </summary>
        public static void SyncReferenceProperties(List<SalesPromotionParameterDTO> sendDTOList, DTO DTOType, string IDFiledName, string PropertyName)
        {
            IList<DTO> tempList = new List<DTO>();
            IVoucherService Service = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionParameterDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }
            // PropertyName also picks the default select-field object; a name other than the four
            // cases below matches nothing, and the method then returns without syncing.
            switch (PropertyName)
            {

                case "CustomerClass":
                    {
                        syncRef.SyncReferenceProperty(tempList, DTOType, IDFiledName, PropertyName, new DefaultPartnerClassSelectField());
                        break;
                    }
                case "Department":
                    {
                        syncRef.SyncReferenceProperty(tempList, DTOType, IDFiledName, PropertyName, new DefaultDepartmentSelectField());
                        break;
                    }
                case "Person":
                    {
                        syncRef.SyncReferenceProperty(tempList, DTOType, IDFiledName, PropertyName, new DefaultPersonSelectField());
                        break;
                    }
                case "District":
                    {
                        syncRef.SyncReferenceProperty(tempList, DTOType, IDFiledName, PropertyName, new DefaultDistrictSelectField());
                        break;
                    }
            }
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the select-field object, so any
        /// property name can be synced.
        /// </summary>
        public static void SyncReferenceProperties(List<SalesPromotionParameterDTO> sendDTOList, DTO DTOType, string IDFiledName, string PropertyName, DefaultSelectField defaultObjSelectField)
        {
            IList<DTO> tempList = new List<DTO>();
            IVoucherService Service = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionParameterDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }
            syncRef.SyncReferenceProperty(tempList, DTOType, IDFiledName, PropertyName, defaultObjSelectField);
        }

        /// <summary>
        /// Runs the syncs in a fixed order: row Inventory, row InventoryClass, unit price lists and
        /// Unit on the attached inventories, then row Unit. The inventory steps must come first,
        /// because the loop below collects entity.Inventory from each row.
        /// </summary>
        public static void SyncReferenceProperties(List<SalesPromotionParameterDTO> sendDTOList, Dictionary<string, string> dicBaseRefSelectFields)
        {
            IList<DTO> tempList = new List<DTO>();
            IVoucherService Service = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionParameterDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }
            string selectFields;
            // A non-empty "Inventory" entry replaces the default inventory field list with one
            // built by the voucher service; a missing or empty entry falls back to
            // DefaultInventorySelectField.
            if (dicBaseRefSelectFields.ContainsKey("Inventory") && dicBaseRefSelectFields["Inventory"] != string.Empty)
            {
                selectFields = SelectFieldHelper.GetSelectField("InventoryDefault");
                // The entry must hold at least two comma-separated parts: "A,B" passes "A" and "B"
                // to GetSelectFields, while a value with no comma makes strArray[1] throw.
                string[] strArray = dicBaseRefSelectFields["Inventory"].ToString().Split(',');
                selectFields = Service.GetSelectFields(strArray[0], strArray[1], selectFields);
                syncRef.SyncReferenceProperty(tempList, new InventoryDTO(), "Idinventory", "Inventory", selectFields);
            }
            else
            {
                syncRef.SyncReferenceProperty(tempList, new InventoryDTO(), "Idinventory", "Inventory", new DefaultInventorySelectField());
            }
            syncRef.SyncReferenceProperty(tempList, new InventoryClassDTO(), "IdinventoryClass", "InventoryClass", new DefaultInventoryClassSelectField());

            IList<DTO> detailList = new List<DTO>();
            IList<DTO> invList = new List<DTO>();
            // Rows with no Inventory add nothing to invList, so invList can be shorter than the
            // row list or empty.
            foreach (SalesPromotionParameterDTO entity in sendDTOList)
            {
                InventoryDTO detailInv = entity.Inventory;
                if (detailInv != null)
                {
                    invList.Add(detailInv as DTO);
                }
                detailList.Add(entity as DTO);
            }
            // Unit price lists are attached before the units of these inventories are synced
            // below.
            FindInventoryUnitPriceList(invList);
            string propertyName = "Unit";
            string selectFieldKey = SelectFieldHelper.GetSelectField("UnitDefault");
            // The dynamic field is set on the first inventory only, is present just for the
            // following unit sync, and is removed right after that call.
            if (invList.Count >= 1)
            {
                invList[0].SetDynamicFieldValue("SyncFlagForCount", 600);
            }
            syncRef.SyncReferenceProperty(invList, new UnitDTO(), "Idunit", propertyName, selectFieldKey);

            if (invList.Count >= 1)
            {
                invList[0].RemoveDynamicFieldValue("SyncFlagForCount");
            }
            propertyName = "Unit";
            selectFieldKey = SelectFieldHelper.GetSelectField("UnitDefault");
            // After the inventories, the same default unit fields are used to fill Unit on the
            // parameter rows themselves.
            syncRef.SyncReferenceProperty(tempList, new UnitDTO(), "Idunit", propertyName, selectFieldKey);
        }

        /// <summary>
        /// Fills Inventory on promotion detail rows with the default inventory fields, keyed by the
        /// row field IdInventory.
        /// </summary>
        public static void SyncInventoryReferenceProperties(List<SalesPromotionDetailDTO> sendDTOList)
        {
            IList<DTO> tempList = new List<DTO>();
            IVoucherService Service = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            //1.获取表体的货品信息
            foreach (SalesPromotionDetailDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }
            //2.获取货品字段选择参数
            string selectFields = SelectFieldHelper.GetSelectField("InventoryDefault");

            syncRef.SyncReferenceProperty(tempList, new InventoryDTO(), "IdInventory", "Inventory", selectFields);
        }

        /// <summary>
        /// Fills Store on parameter rows with the default store fields, keyed by Idstore.
        /// </summary>
        public static void SyncStoreReferenceProperties(List<SalesPromotionParameterDTO> sendDTOList)
        {
            IList<DTO> tempList = new List<DTO>();
            IVoucherService Service = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionParameterDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }

            string selectFieldKey = SelectFieldHelper.GetSelectField("StoreDefault");
            syncRef.SyncReferenceProperty(tempList, new StoreDTO(), "Idstore", "Store", selectFieldKey);
        }

        /// <summary>
        /// 刷新客户表体对应的引用属性
        /// /date:2010-09-01
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncCustomerReferenceProperties(List<SalesPromotionCustomerDTO> sendDTOList)
        {
            // First fills Customer on every row, then replaces each loaded customer's address list
            // with contact and mobile phone rows read from AA_PartnerAddress.
            IList<DTO> tempList = new List<DTO>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionCustomerDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }

            string selectFields = SelectFieldHelper.GetSelectField("PartnerDefault");
            syncRef.SyncReferenceProperty(tempList, new PartnerDTO(), "Idcustomer", "Customer", selectFields);

            //获取客户地址
            string ids = string.Empty;
            // Builds a quoted, comma-separated ID list with single quotes doubled; customers 5 and
            // 7 give "'5','7',", and TrimEnd below drops the last comma.
            foreach (SalesPromotionCustomerDTO dto in sendDTOList)
            {
                if (dto.IdCustomer != null && !string.IsNullOrEmpty(dto.IdCustomer.ToString()) && dto.Customer != null)
                {
                    // Reads dto.Customer, not dto.IdCustomer, so a row with an ID whose Customer
                    // was not filled by the sync above is skipped.
                    ids += "'" + dto.Customer.ID?.ToString().Replace("'", "''") + "',";
                }
            }
            // No loaded customer means no query; the rows' address lists are then left untouched.
            if (string.IsNullOrEmpty(ids))
            {
                return;
            }
            string strSql = " select idpartner,contact,mobilePhone from AA_PartnerAddress where idpartner in ({0})";
            UFTable table = DBSessionFactory.getDBSession().findTable(string.Format(strSql, ids.TrimEnd(',')));
            // When the query yields no table, rows keep whatever addresses they already had, since
            // clearing happens only in the loop below.
            if (table == null || table.DataTable == null)
            {
                return;
            }

            foreach (SalesPromotionCustomerDTO dto in sendDTOList)
            {
                if (dto.Customer != null)
                {
                    // Clearing first makes a repeated call replace the list rather than append to
                    // it.
                    dto.Customer.PartnerAddresDTOs.Clear();
                    foreach (System.Data.DataRow row in table.DataTable.Rows)
                    {
                        // A row is matched by comparing IdCustomer with Idpartner as strings;
                        // several address rows for one customer all get added.
                        if (dto.IdCustomer.ToString() == row["Idpartner"].ToString())
                        {
                            PartnerAddressDTO partnerAddressDTO = new PartnerAddressDTO();
                            partnerAddressDTO.Idpartner = row["Idpartner"];
                            // Database nulls become empty strings for contact and mobile phone.
                            partnerAddressDTO.Contact = row["contact"] == System.DBNull.Value ? string.Empty : row["contact"].ToString();
                            partnerAddressDTO.MobilePhone = row["mobilePhone"] == System.DBNull.Value ? string.Empty : row["mobilePhone"].ToString();
                            dto.Customer.PartnerAddresDTOs.Add(partnerAddressDTO);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 刷新客户表体对应的引用属性
        /// /date:2010-09-01
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncDepartmentReferenceProperties(List<SalesPromotionCustomerDTO> sendDTOList)
        {
            // Fills Department on customer rows with the default department fields, keyed by
            // Iddepartment.
            IList<DTO> tempList = new List<DTO>();
            IVoucherService voucherService = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionCustomerDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }

            string selectFields = SelectFieldHelper.GetSelectField("DepartmentDefault");
            syncRef.SyncReferenceProperty(tempList, new DepartmentDTO(), "Iddepartment", "Department", selectFields);
        }

        /// <summary>
        /// 刷新客户表体对应的引用属性
        /// /date:2010-09-01
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncPersonReferenceProperties(List<SalesPromotionCustomerDTO> sendDTOList)
        {
            // Fills Person on customer rows with the default person fields, keyed by Idperson.
            IList<DTO> tempList = new List<DTO>();
            IVoucherService voucherService = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionCustomerDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }

            string selectFields = SelectFieldHelper.GetSelectField("PersonDefault");
            syncRef.SyncReferenceProperty(tempList, new PersonDTO(), "Idperson", "Person", selectFields);
        }

        /// <summary>
        /// 刷新会员类型表体对应的引用属性
        /// /date:2010-09-01
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncMemberTypeReferenceProperties(List<SalesPromotionMemberTypeDTO> sendDTOList)
        {
            // Fills MemberType on member type rows with the default member type fields, keyed by
            // Idmembertype.
            IList<DTO> tempList = new List<DTO>();
            IVoucherService voucherService = ServiceFactory.getService<IVoucherService>();
            AbstractSyncReference syncRef = new AbstractSyncReference();
            foreach (SalesPromotionMemberTypeDTO p in sendDTOList)
            {
                tempList.Add(p as DTO);
            }

            string selectFields = SelectFieldHelper.GetSelectField("MemberTypeDefault");
            syncRef.SyncReferenceProperty(tempList, new MemberTypeDTO(), "Idmembertype", "MemberType", selectFields);
        }
        /// <summary>
        /// Loads InvUnitPriceDTO lists for the given inventories and assigns each to
        /// InvUnitPriceDTOs; every item is treated as an InventoryDTO. Inventories with no price
        /// rows keep their current InvUnitPriceDTOs.
        /// </summary>
        public static void FindInventoryUnitPriceList(IList<DTO> inventoryList)
        {
            if (inventoryList.Count == 0)
            {
                return;
            }
            string whereOql = string.Empty;
            // Along with each price row, its unit, the unit's group flags and the unit's change
            // type are read as associations.
            string selectFields = "id,code,Idinventory,Idunit,RateOfExchange,Unit.{ID,Name,IdunitGroup,IsMainUnit,IsSingleUnit,IsGroup},Unit.ChangeType1.{Id,Code,Name}";
            IList<object> ids = new List<object>();
            Dictionary<string, object> invs = new Dictionary<string, object>();
            Dictionary<string, IList<InvUnitPriceDTO>> inventoryUnitPriceList = new Dictionary<string, IList<InvUnitPriceDTO>>();
            //拼主键
            foreach (DTO dto in inventoryList)
            {
                // The invs dictionary drops repeated IDs, so each inventory is queried once even
                // if it appears several times in the list.
                if (!invs.ContainsKey(dto.ID.ToString()))
                {
                    invs.Add(dto.ID.ToString(), null);
                    ids.Add(dto.ID);
                }
            }
            //拆卸sql
            foreach (string id in SyncReferenceHelper.GetIdSqlList(ids, 400))
            {
                // Each chunk of at most 400 quoted IDs becomes its own IN clause and search; 900
                // distinct IDs give three searches of 400, 400 and 100. All results collect into
                // one dictionary.
                whereOql = " idInventory in (" + id + ")  ";
                ExecuteSearchInventoryUnitPrice(whereOql, selectFields, ref inventoryUnitPriceList);
            }
            //现在进行赋值操作。
            for (int i = 0; i < inventoryList.Count; i++)
            {
                // Matching is by ID string, so two list entries for the same inventory receive the
                // same list instance.
                if (inventoryUnitPriceList.ContainsKey(inventoryList[i].ID.ToString()))
                {
                    InventoryDTO dto = inventoryList[i] as InventoryDTO;
                    dto.InvUnitPriceDTOs = inventoryUnitPriceList[dto.ID.ToString()];
                }
            }
        }
        /// <summary>
        /// Runs one OQL search for the given where clause and appends each result to the list for
        /// its Idinventory, creating lists on first sight. An empty where clause or select list
        /// does nothing.
        /// </summary>
        private static void ExecuteSearchInventoryUnitPrice(string whereOql, string selectFields, ref Dictionary<string, IList<InvUnitPriceDTO>> results)
        {
            if (string.IsNullOrEmpty(whereOql) || string.IsNullOrEmpty(selectFields))
            {
                return;
            }
            OqlCommand cmd = new OqlCommand();
            // Sorting by Idinventory then code leaves each inventory's price list in code order.
            cmd.WhereOql = whereOql + " order by Idinventory,code";
            cmd.SelectOql = selectFields;
            cmd.Distinct = true;
            //结果集内是否填充关联属性数据
            cmd.IncludeAssociation = true;

            // Results from earlier batches stay in the dictionary; new rows only add to it.
            foreach (InvUnitPriceDTO dto in new NewDTOPersister().Search(new InvUnitPriceDTO(), cmd))
            {
                if (!results.ContainsKey(dto.Idinventory.ToString()))
                {
                    results.Add(dto.Idinventory.ToString(), new List<InvUnitPriceDTO>());
                }
                results[dto.Idinventory.ToString()].Add(dto);
            }
        }
        /// <summary>
        /// 依据货品、计量单位传入的值获取从价格表中相对应的价格
        /// </summary>
        /// <param name="idinventory">货品Id</param>
        /// <param name="idunit">货品计量单位</param>
        /// <returns>会员价，没有找到的话，返回为null</returns>
        public static decimal? GetMemberPrice(object idinventory, object idunit)
        {
            return AAInforHelper.GetMemberPrice(idinventory, idunit);
        }
        /// <summary>
        /// 获取单据的行级对象
        /// </summary>
        /// <param name="archivesId">单据Id</param>
        /// <returns></returns>
        public static string GetRowAuth(string archivesId)
        {
            return CommonFunctionHelper.GetRowAuth(archivesId);
        }
    }
}
