/*
 * Fills reference properties on DTOs, such as a row's partner or unit, by reading their ID fields,
 * loading the referenced DTOs in batches of IDs and writing the loaded DTOs back into the paired
 * property fields. The public overloads wrap their input in SyncDataStruct entries (a DTO list,
 * comma-separated ID fields, comma-separated property names). They all funnel into the
 * SyncReferenceProperty that takes a select-field string, which gathers IDs, calls ExecuteSearch
 * per batch and assigns the results. Instance flags set by the single-DTO SyncReferenceProperty
 * persist and steer later cloning and field selection on the same instance. SyncEnum separately
 * replaces EnumItem properties with full items from the enum service.
 */
namespace Ufida.T.PBC.BE
{
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface;
using System.Reflection;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.SCM.Base;
using System.Data.OleDb;

public class AbstractSyncReference : ISyncReference
{
    //屏蔽服务工厂，便于自动判断，获取服务对象
    protected bool isSyncVoucherReferenceProperty = true;

    /// <summary>
    /// Resolved once per instance at construction and reused by every GetSelectPropFields call.
    /// </summary>
    protected IVoucherService iVoucherService = ServiceFactory.getService<IVoucherService>();


    /// <summary>
    /// When true, the batch sync assigns the shared loaded DTO to every row instead of a clone; it
    /// is set only by the single-DTO SyncReferenceProperty and keeps its last value afterwards.
    /// </summary>
    private bool __NotClone;

    /// <summary>
    /// Returns false only when the dynamic field FromBatch holds true; a missing field gives true,
    /// and a non-bool value makes the cast throw.
    /// </summary>
    protected bool NeedSyncReference(DTO newDTO)
    {
        object fromBatch = newDTO.GetDynamicFieldValue("FromBatch");
        if (fromBatch != null && (bool)fromBatch)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Uses the voucher service's select fields for the voucher and property when the flag is on,
    /// otherwise returns the supplied default unchanged.
    /// </summary>
    protected string GetSelectPropFields(string voucherName, string propertyName, string selectFieldsDefault)
    {
        string returnResult = string.Empty;

        if (isSyncVoucherReferenceProperty)
        {
            returnResult = iVoucherService.GetSelectFields(voucherName, propertyName, selectFieldsDefault);
        }
        else
        {
            returnResult = selectFieldsDefault;
        }

        return returnResult;
    }


    /// <summary>
    /// Per-instance cache of reflected properties, keyed by a fixed prefix plus the DTO class name;
    /// GetDtoPropertyInfos fills it.
    /// </summary>
    private Dictionary<string, PropertyInfo[]> DtoPropertyInfosDic = new Dictionary<string, PropertyInfo[]>();

    /// <summary>
    /// Loads no references itself: it only validates the old DTO's type and reads the two flag
    /// fields from the new DTO, so derived overrides are expected to do the actual sync after
    /// calling it.
    /// </summary>
    public virtual void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool witDetail = true)
    {
        if (newDTO == null)
        {
            return;
        }

        // Compares the field's string form to "True" ignoring case, so a bool true or the string
        // "true" both match; a missing field converts to an empty string and gives false.
        this.__NotClone = Boolean.TrueString.Equals(Convert.ToString(newDTO.GetFieldValue("__NotClone")), StringComparison.CurrentCultureIgnoreCase);

        // Only the short type names are compared, case-insensitively, so same-named types from
        // different namespaces pass.
        if (oldDTO != null
            && !newDTO.GetType().Name.Equals(oldDTO.GetType().Name, StringComparison.OrdinalIgnoreCase))
        {
            throw new BusinessException("PBC_UA_00030");
        }

        // When the field is absent the previous flag value is kept rather than reset to true.
        if (newDTO.GetFieldValue("SyncVoucherReferenceProperty") != null)
        {
            this.isSyncVoucherReferenceProperty = Convert.ToBoolean(newDTO.GetFieldValue("SyncVoucherReferenceProperty"));
        }

    }

    /// <summary>
    /// Does nothing here; derived classes supply the list behaviour.
    /// </summary>
    public virtual void SyncReferenceProperty(IList<DTO> dtoList)
    {

    }

    /// <summary>
    /// Wraps one list and its field pair strings into a single SyncDataStruct and delegates to the
    /// core overload.
    /// </summary>
    public virtual void SyncReferenceProperty(IList<DTO> dtoList, DTO beSyncReferencedDTO,
        string idFieldNameString, string propertyNameString, string selectFields)
    {
        IList<SyncDataStruct> syncDataList = new List<SyncDataStruct>();
        syncDataList.Add(new SyncDataStruct(dtoList, idFieldNameString, propertyNameString));
        this.SyncReferenceProperty(syncDataList, beSyncReferencedDTO, selectFields);
    }

    /// <summary>
    /// Loads beSyncReferencedDTO rows matching whereOql and adds them to dtoDictionary under their
    /// lower-cased ID; an ID already present keeps its existing entry, and rows without an ID are
    /// skipped.
    /// </summary>
    public void ExecuteSearch(DTO beSyncReferencedDTO, string selectFields, string whereOql, ref Dictionary<string, DTO> dtoDictionary)
    {
        //提高性能
        var oqlCommand = new OqlCommand();
        oqlCommand.SelectOql = selectFields;
        oqlCommand.WhereOql = whereOql;
        oqlCommand.WithDetailData = false;
        Dictionary<string, object> contextParameters = new Dictionary<string, object>();
        // Handing the prepared command to the base-info service through the context under the key
        // "OqlCommand" lets the search use it directly.
        contextParameters.Add("OqlCommand", oqlCommand);//语句存放到上下文信息中，减少一次oql解析操作
        IBaseInfoService iBaseInfoService = ServiceFactory.getService<IBaseInfoService>();
        var list = iBaseInfoService.Search(beSyncReferencedDTO, contextParameters);
        if (list.Count > 0)
        {
            foreach (DTO dto in list)
            {
                if (dto.ID != null && !dtoDictionary.ContainsKey(dto.ID.ToString().ToLower()))
                {
                    dtoDictionary.Add(dto.ID.ToString().ToLower(), dto);
                }
            }
        }
    }

    /// <summary>
    /// 根据属性名称取相应中文名称(存货，部门，往来单位，客户，项目，仓库)
    /// </summary>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    protected virtual string GetChinesePropertyName(string propertyName)
    {
        // Builds the map on every call; keys are lower-case and matched case-sensitively, so
        // "Inventory" or any name outside the six throws KeyNotFoundException.
        return new Dictionary<string, string>() {  
            { "inventory",BapResourceHelper.GetGlobalResourceText("mp","inventory")},
            { "department",BapResourceHelper.GetGlobalResourceText("mp","department")},
            { "partner",BapResourceHelper.GetGlobalResourceText("mp","partner")},
            { "customer",BapResourceHelper.GetGlobalResourceText("mp","customer")},
            { "project",BapResourceHelper.GetGlobalResourceText("mp","project")},
            { "warehouse",BapResourceHelper.GetGlobalResourceText("mp","warehouse")}
        }[propertyName];
    }

    /// <summary>
    /// Each entry maps a referenced DTO type name to the comma-separated property names to fill;
    /// names not handled by the switch are skipped.
    /// </summary>
    public virtual void SyncReferenceProperty(IList<DTO> dtoList, Dictionary<string, string> fieldsInfo)
    {
        if (dtoList == null || dtoList.Count == 0 || fieldsInfo.Count == 0)
        {
            return;
        }

        foreach (var keyValue in fieldsInfo)
        {
            var dtoName = keyValue.Key;
            // ID field names are the property names prefixed with "Id", e.g.
            // "Partner,SettlePartner" becomes "IdPartner,IdSettlePartner".
            var idName = "Id" + keyValue.Value.Replace(",", ",Id");
            switch (dtoName)
            {
                case "InvBarCodeDTO":
                    // Here the value is the name of the field holding the barcode text, not a
                    // reference property.
                    SyncInvBarCodeDTOProperty(dtoList, keyValue.Value);
                    break;
                case "InvUnitPriceDTO":
                    // The value is ignored; the list must hold InventoryDTO items.
                    SyncInvUnitPriceProperty(dtoList);
                    break;
                case "PartnerDTO":
                    SyncReferenceProperty(dtoList, new PartnerDTO(), idName, keyValue.Value, new
                        DefaultPartnerSelectField());
                    break;
                case "DepartmentDTO":
                    SyncReferenceProperty(dtoList, new DepartmentDTO(), idName, keyValue.Value, new
                        DefaultDepartmentSelectField());
                    break;
                case "PersonDTO":
                    SyncReferenceProperty(dtoList, new PersonDTO(), idName, keyValue.Value, string.Empty);
                    break;
                case "BusiTypeDTO":
                    SyncReferenceProperty(dtoList, new BusiTypeDTO(), idName, keyValue.Value, new
                        DefaultBusiTypeSelectField());
                    break;
                case "InvLocationDTO":
                    // Passing an explicit select string skips the ISelectField overload and goes
                    // straight to the core sync.
                    SyncReferenceProperty(dtoList, new InvLocationDTO(), idName, keyValue.Value, "Id,Code,Name,id,idwarehouse");
                    break;
                case "InventoryDTO":
                    SyncReferenceProperty(dtoList, new InventoryDTO(), idName, keyValue.Value, new
                        DefaultInventorySelectField());
                    break;
                case "UnitDTO":
                    // The value is ignored; units are always read through the "Inventory" property
                    // of each row.
                    SyncUnitProperty(dtoList, "Inventory");
                    break;
                case "SourceUnitDTO":
                    SyncSourceUnitProperty(dtoList);
                    break;
                case "InvLocationUnitDTO":
                    SyncinvLocationUnitProperty(dtoList);
                    break;
                case "SettleStyleDTO":
                    SyncReferenceProperty(dtoList, new SettleStyleDTO(), idName, keyValue.Value, string.Empty);
                    break;
                case "BankAccountDTO":
                    SyncReferenceProperty(dtoList, new BankAccountDTO(), idName, keyValue.Value, "Id,Code,Name,idcurrency");
                    break;
                case "VoucherTypeDTO":
                    SyncReferenceProperty(dtoList, new VoucherTypeDTO(), idName, keyValue.Value, new
                        DefaultVoucherTypeSelectField());
                    break;
                case "CurrencyDTO":
                    SyncReferenceProperty(dtoList, new CurrencyDTO(), idName, keyValue.Value, new
                        DefaultCurrencySelectField());
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves units on the rows' inventories and on the rows themselves in one core call, so they
    /// share one dictionary and a unit ID found for one list is not queried again for the other.
    /// </summary>
    public virtual void SyncUnitProperty(IList<DTO> detailDtoList, string inventoryPropertyName)
    {
        IList<DTO> invDtoList = new List<DTO>();
        foreach (DTO dto in detailDtoList)
        {
            object inventory = dto.GetFieldValue(inventoryPropertyName);
            if (inventory != null)
            {
                // A value that is not a DTO is added as null; the core sync skips null entries.
                invDtoList.Add(inventory as DTO);
            }
        }
        string selectFileds = "UnitByStock,UnitByManufacture,UnitBySale,UnitByPurchase,Unit";
        IList<SyncDataStruct> syncDataList = new List<SyncDataStruct>();
        syncDataList.Add(new SyncDataStruct(invDtoList, "IdunitByStock,IdunitByManufacture,IdunitBySale,IdunitByPurchase,Idunit",
            selectFileds));

        string selectFileds_Detail = "Unit,Unit2,BaseUnit,SubUnit,ProcessSubUnit";
        syncDataList.Add(new SyncDataStruct(detailDtoList, "Idunit,Idunit2,IdbaseUnit,IdsubUnit,IdProcessSubUnit",
            selectFileds_Detail));

        this.SyncReferenceProperty(syncDataList, new UnitDTO(), new DefaultUnitSelectField());
    }

    public virtual void SyncSourceUnitProperty(IList<DTO> detailDtoList)
    {
        IList<SyncDataStruct> syncDataList = new List<SyncDataStruct>();
        string selectFields = "Unit,Unit2,BaseUnit,SubUnit,ProcessSubUnit";
        syncDataList.Add(new SyncDataStruct(detailDtoList, "Idunit,Idunit2,IdbaseUnit,IdsubUnit,IdProcessSubUnit",
            selectFields));

        this.SyncReferenceProperty(syncDataList, new UnitDTO(), new DefaultUnitSelectField());
    }

    /// <summary>
    /// Looks up InvBarCodeDTO records by the barcode text stored in field and stores each match on
    /// the row as the dynamic field "InventoryBarCodeDTO".
    /// </summary>
    public virtual void SyncInvBarCodeDTOProperty(IList<DTO> detailDtoList, string field)
    {
        string type = string.Empty;
        Dictionary<string, InvBarCodeDTO> barCodePairs = new Dictionary<string, InvBarCodeDTO>();
        List<object> valueList = new List<object>();
        foreach (DTO detail in detailDtoList)
        {
            string value = detail.GetFieldValue(field) as string;
            if (!string.IsNullOrWhiteSpace(value))
            {
                valueList.Add(value);
            }
        }

        if (valueList.Count == 0)
        {
            return;
        }

        // Splits the barcodes into SQL list fragments of at most 900 values, and one search runs
        // per fragment.
        IList<string> values = SyncReferenceHelper.GetIdSqlList(valueList, 900);
        string template = "barCode in ({0})";
        var oqlCommand = new OqlCommand();
        // type is an empty string, so the select part of the command is empty; IncludeAssociation
        // makes the search load associated data.
        oqlCommand.SelectOql = type;
        oqlCommand.IncludeAssociation = true;
        foreach (string value in values)
        {
            oqlCommand.WhereOql = string.Format(template, value);
            foreach (InvBarCodeDTO barCodeDTO in new NewDTOPersister().Search(new InvBarCodeDTO(), oqlCommand))//专用性强，不需要缓存元数据
            {
                string barCode = barCodeDTO.BarCode;
                // If several records share a barcode, the first one returned is kept; matching is
                // exact and case-sensitive.
                if (!barCodePairs.ContainsKey(barCode))
                {
                    barCodePairs.Add(barCode, barCodeDTO);
                }
            }
        }

        foreach (DTO detailDTO in detailDtoList)
        {
            string barCode = detailDTO.GetFieldValue(field) as string;
            if (!string.IsNullOrWhiteSpace(barCode) && barCodePairs.ContainsKey(barCode))
            {
                detailDTO.SetDynamicFieldValue("InventoryBarCodeDTO", barCodePairs[barCode]);
            }
        }
    }

    /// <summary>
    /// Attaches to each inventory the full list of its InvUnitPriceDTO records, grouped by
    /// Idinventory.
    /// </summary>
    public virtual void SyncInvUnitPriceProperty(IList<DTO> detailDtoList)
    {
        string selectField = "*";
        Dictionary<string, IList<InvUnitPriceDTO>> priceList = new Dictionary<string, IList<InvUnitPriceDTO>>();
        List<object> valueList = new List<object>();
        // Every item is cast to InventoryDTO, so any other DTO type in the list throws
        // InvalidCastException.
        foreach (InventoryDTO detail in detailDtoList)
        {
            valueList.Add(detail.ID);
        }

        IList<string> values = SyncReferenceHelper.GetIdSqlList(valueList, 900);
        string template = "InvUnitPriceDTO.Idinventory in ({0})";
        var oqlCommand = new OqlCommand();
        oqlCommand.SelectOql = selectField;
        oqlCommand.WithDetailData = false;
        oqlCommand.IncludeAssociation = false;
        foreach (string value in values)
        {
            oqlCommand.WhereOql = string.Format(template, value);
            foreach (InvUnitPriceDTO priceDTO in new NewDTOPersister().Search(new InvUnitPriceDTO(), oqlCommand))
            {
                // Groups by the string form of Idinventory, which must match ID.ToString() of the
                // inventory below; no lower-casing is applied here.
                string key = priceDTO.Idinventory.ToString();
                if (priceList.ContainsKey(key))
                {
                    priceList[key].Add(priceDTO);
                }
                else
                {
                    IList<InvUnitPriceDTO> list = new List<InvUnitPriceDTO>() { priceDTO };
                    priceList.Add(key, list);
                }
            }
        }

        foreach (InventoryDTO detailInv in detailDtoList)
        {
            string key = detailInv.ID.ToString();
            if (priceList.ContainsKey(key))
            {
                // Inventories with no price rows keep their existing InvUnitPriceDTOs value.
                detailInv.InvUnitPriceDTOs = priceList[key];
            }
        }
    }

    /// <summary>
    /// Resolves the select string from selectField, then wraps the list like the string overload.
    /// </summary>
    public virtual void SyncReferenceProperty(IList<DTO> dtoList, DTO beSyncReferencedDTO, string idFieldNameString,
        string propertyNameString, ISelectField selectField)
    {
        string selectFields = selectField.GetSelectField();

        IList<SyncDataStruct> syncDataList = new List<SyncDataStruct>();
        syncDataList.Add(new SyncDataStruct(dtoList, idFieldNameString, propertyNameString));
        this.SyncReferenceProperty(syncDataList, beSyncReferencedDTO, selectFields);
    }

    /// <summary>
    /// Like SyncSourceUnitProperty but only for the Unit and Unit2 pairs.
    /// </summary>
    public virtual void SyncinvLocationUnitProperty(IList<DTO> detailDtoList)
    {
        IList<SyncDataStruct> syncDataList = new List<SyncDataStruct>();
        string selectFields = "Unit,Unit2";
        syncDataList.Add(new SyncDataStruct(detailDtoList, "Idunit,Idunit2",
            selectFields));

        this.SyncReferenceProperty(syncDataList, new UnitDTO(), new DefaultUnitSelectField());
    }

    public virtual void SyncReferenceProperty(IList<SyncDataStruct> syncDataList, DTO beSyncReferencedDTO,
        ISelectField selectField)
    {
        string selectFields = selectField.GetSelectField();
        this.SyncReferenceProperty(syncDataList, beSyncReferencedDTO, selectFields);
    }

    /// <summary>
    /// Core sync: one pass collects IDs not yet resolved across all entries, a second queries them
    /// in batches and writes matches back by pairing the i-th ID field with the i-th property name.
    /// </summary>
    public void SyncReferenceProperty(IList<SyncDataStruct> syncDataList, DTO beSyncReferencedDTO,
        string selectFields)
    {
        // An empty list returns before selectFields is checked.
        if (syncDataList.Count == 0)
        {
            return;
        }
        // Only null is rejected; an empty string is accepted and passed on to the search.
        if (selectFields == null)
        {
            throw new BusinessException("SW_UA_00031");
        }

        // The type name becomes the alias in the filter, e.g. "UnitDTO.id in (...)".
        string syncedDTOName = beSyncReferencedDTO.GetType().Name;
        IList<object> refList = new List<object>();
        string whereOql = string.Empty;
        // Keyed by lower-cased ID and shared by every entry, so a referenced DTO is fetched at
        // most once per call.
        Dictionary<string, DTO> dtoDictionary = new Dictionary<string, DTO>();
        object refProp = null;
        DTO dtoTemp = null;
        // Tracks IDs already queued, by their original text; the lower-cased dictionary check
        // beside it catches IDs already resolved.
        Dictionary<string, string> reSyncDTOs = new Dictionary<string, string>();
        foreach (SyncDataStruct syncData in syncDataList)
        {
            if (syncData.dtoList.Count == 0)
            {
                continue;
            }
            string[] tmepIdFields = syncData.idFieldNameString.Split(',');
            string[] tmepProFields = syncData.propertyNameString.Split(',');
            // The ID and property lists pair by position, so their counts must match.
            if (tmepIdFields.Length != tmepProFields.Length)
            {
                throw new BusinessException("SW_UA_00034");
            }

            foreach (DTO newDTO in syncData.dtoList)
            {
                if (newDTO != null)
                {
                    // Unless "__ReSyn" holds the string "true", DTOs already set on the properties
                    // are seeded into the dictionary, so their IDs are not queried and the
                    // existing objects are what get assigned below.
                    if ((string)newDTO.GetDynamicFieldValue("__ReSyn") != "true")
                    {
                        foreach (string proFieldName in tmepProFields)
                        {
                            dtoTemp = newDTO.GetFieldValue(proFieldName) as DTO;
                            if (dtoTemp != null && dtoTemp.ID != null)
                            {
                                if (!dtoDictionary.ContainsKey(dtoTemp.ID.ToString().ToLower()))
                                {
                                    dtoDictionary.Add(dtoTemp.ID.ToString().ToLower(), dtoTemp);
                                }
                            }
                        }
                    }

                    foreach (string idFieldName in tmepIdFields)
                    {
                        refProp = newDTO.GetFieldValue(idFieldName);
                        if (!string.IsNullOrEmpty(Convert.ToString(refProp)))
                        {
                            string stringKey = refProp.ToString();
                            // E.g. IdPartner "5" with Partner already holding the DTO with ID 5 is
                            // not queued; an unresolved "7" is queued once even if many rows use
                            // it.
                            if (!reSyncDTOs.ContainsKey(stringKey) && !dtoDictionary.ContainsKey(stringKey.ToLower()))
                            {
                                reSyncDTOs[stringKey] = stringKey;
                                refList.Add(refProp);
                            }
                        }
                    }
                }
            }
        }
        // The query block sits inside this loop, so with several non-empty entries the same
        // batches run again for each entry; ExecuteSearch keeps the first entry stored for each
        // ID.
        foreach (SyncDataStruct syncData in syncDataList)
        {
            if (syncData.dtoList.Count == 0)
            {
                continue;
            }
            string[] idFieldNameProperties = syncData.idFieldNameString.Split(',');
            string[] proFieldNameProperties = syncData.propertyNameString.Split(',');
            //为了执行高效，不将空判断放到前面
            {
                if (refList.Count > 0)
                {
                    // An int in "SyncFlagForCount" on the entry's first DTO replaces the batch
                    // size of 900.
                    object syncFlag = syncData.dtoList[0] == null ? null : syncData.dtoList[0].GetDynamicFieldValue("SyncFlagForCount");
                    List<object> pk_list = new List<object>();
                    foreach (object item in refList)
                    {
                        pk_list.Add(item);
                    }

                    IList<string> values;
                    if (syncFlag == null)
                    {
                        values = SyncReferenceHelper.GetIdSqlList(pk_list, 900);
                    }
                    else
                    {
                        values = SyncReferenceHelper.GetIdSqlList(pk_list, (int)syncFlag);
                    }
                    foreach (string item in values)
                    {
                        whereOql = syncedDTOName + ".id in (" + item + ")";
                        ExecuteSearch(beSyncReferencedDTO, selectFields, whereOql, ref dtoDictionary);
                    }
                }

                foreach (DTO newDTO in syncData.dtoList)
                {
                    if (newDTO == null)
                    {
                        continue;
                    }
                    for (int i = 0, n = idFieldNameProperties.Length; i < n; i++)
                    {
                        refProp = newDTO.GetFieldValue(idFieldNameProperties[i]);
                        // IDs not returned by any search leave the property unchanged.
                        if (refProp != null && dtoDictionary.ContainsKey(refProp.ToString().ToLower()))
                        {
                            DTO dtoModel = dtoDictionary[refProp.ToString().ToLower()];

                            if (dtoModel != null)
                            {
                                // Without cloning, every row referencing the same ID shares one
                                // object, so a change through one row shows in all of them.
                                if (this.__NotClone || dtoModel is Ufida.T.AA.DTO.BOMDTO)
                                {
                                    newDTO.SetFieldValue(proFieldNameProperties[i], dtoModel);
                                }
                                //主单的某些属性跟明细表存在相同名称的非DTO属性时，直接赋值会导致主单的属性值泄漏到明细表中，因此需要Clone
                                else
                                {
                                    newDTO.SetFieldValue(proFieldNameProperties[i], dtoModel.Clone());
                                }

                            }
                        }

                    }
                }
            }
        }
        // Empties the dictionary, so nothing carries over to the next call.
        dtoDictionary.Clear();
    }

    /// <summary>
    /// For each property whose type derives from EnumItem, replaces the value with the item the
    /// enum service returns for its Id; the value stays unchanged when the Id is empty or the
    /// service returns no item or one without an Id.
    /// </summary>
    public void SyncEnum(IList<DTO> list)
    {
        var enumService = ServiceFactory.getService<IEnumService>();
        if (list == null || list.Count < 1)
        {
            return;
        }
        foreach (DTO dto in list)
        {
            foreach (PropertyInfo propInfo in GetDtoPropertyInfos(dto))
            {
                if (GetBaseType(propInfo.PropertyType) == typeof(EnumItem))
                {
                    var valueProp = dto.GetFieldValue(propInfo.Name) as EnumItem;
                    if (valueProp == null)
                    {
                        // A null property gets a fresh instance of its declared type only so its
                        // Id can be checked; it is not written back unless a lookup succeeds.
                        valueProp = Activator.CreateInstance(propInfo.PropertyType) as EnumItem;
                    }
                    EnumItem targetItem = null;
                    if (!string.IsNullOrEmpty(valueProp.Id))
                    {
                        targetItem = enumService.getEnumItem(valueProp.Id);
                    }
                    if (targetItem != null && !string.IsNullOrEmpty(Convert.ToString(targetItem.Id)))
                    {
                        dto.SetFieldValue(propInfo.Name, targetItem);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks up the inheritance chain until it reaches the DTO or EnumItem type, compared by
    /// namespace and name, e.g. a subclass of EnumItem yields EnumItem; a type with no base, such
    /// as object or an interface, returns itself.
    /// </summary>
    private Type GetBaseType(Type PropertyType)
    {
        DTO dtoModel = new DTO();
        EnumItem enumModel = new EnumItem();
        Type dtotypemodel = dtoModel.GetType();
        Type enumtypemodel = enumModel.GetType();

        string dtoNamespace = dtotypemodel.Namespace;
        string dtoName = dtotypemodel.Name;
        string enumNamespace = enumtypemodel.Namespace;
        string enumName = enumtypemodel.Name;
        string nameSpaceSelf = PropertyType.Namespace;
        string typeNameSelf = PropertyType.Name;
        string nameSpaceBase = nameSpaceSelf;
        string typeNameBase = typeNameSelf;


        if (nameSpaceSelf.Equals(dtoNamespace) && typeNameSelf.Equals(dtoName))
        {
            return PropertyType;
        }

        if (nameSpaceSelf.Equals(enumNamespace) && typeNameSelf.Equals(enumName))
        {
            return PropertyType;
        }

        if (PropertyType.BaseType != null)
        {
            nameSpaceBase = PropertyType.BaseType.Namespace;
            typeNameBase = PropertyType.BaseType.Name;
        }

        // Reached when the type has no base type, because the base names still equal its own; this
        // ends the recursion.
        if (nameSpaceSelf.Equals(nameSpaceBase) && typeNameSelf.Equals(typeNameBase))
        {
            return PropertyType;
        }

        return GetBaseType(PropertyType.BaseType);
    }

    /// <summary>
    /// Checks the per-instance cache, then the shared SCMCache, and reflects public and non-public
    /// instance properties only on a miss, storing the result in both; a hit in SCMCache is
    /// returned without filling the instance cache.
    /// </summary>
    private PropertyInfo[] GetDtoPropertyInfos(DTO dto)
    {
        string key = "SWSyncReferenceDtoPropertyInfos" + dto.DtoClassName;
        if (DtoPropertyInfosDic.ContainsKey(key))
        {
            return DtoPropertyInfosDic[key];
        }
        PropertyInfo[] propertyInfos = SCMCache.GetCache(key) as PropertyInfo[];

        if (propertyInfos != null && propertyInfos.Length != 0)
        {
            return propertyInfos;
        }
        PropertyInfo[] properties = dto.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        DtoPropertyInfosDic[key] = properties;
        SCMCache.SetCache(key, properties);
        return properties;
    }
}
}
