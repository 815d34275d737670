/*
 * Serves lookups of basic master data to browser script through AjaxPro, under the client
 * namespace GetAAData. The data covers enumerations, departments, persons, partners and their
 * addresses, units and unit groups, inventories and their bar codes, price-strategy codes,
 * business types, voucher types and BOM depth. Most methods resolve a service interface from
 * ServiceFactory on each call and then either pass their arguments on or build a filter string
 * from them, quoting text values through ToFilterValue. Several lookups index the first element of
 * the result without checking the count, so they expect at least one match. The class holds no
 * fields, so its calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.Interface.PriceStrategy;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.AA.DTO.PriceStrategy;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Util;
using System.Data;
using AjaxPro;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.AA.Interface.BOM;
using Ufida.T.SM.VoucherSetting.DTO;
using System.Collections;
using Ufida.T.UIP.ExceptionHandler;

namespace Ufida.T.UIP.Util
{	
	/// <summary>
	/// Provide methods of getting AA BaseTable data 
	/// By <see cref="Ufida.T.EAP.Domains.DTO"/>.
	/// </summary>
	[AjaxNamespace("GetAAData")]
	public class GetAAData
	{
		/// <summary>
		/// 获取价格取价类型
		/// </summary>
		/// <param name="itemCode">项目代码</param>
		/// <returns></returns>
		[AjaxMethod]
		public static EnumItem GetTransformTypeDTO(string itemCode)
		{
			// Looks up itemCode in the enumeration named TransformEnum and passes back whatever
			// the enum service returns for it.
			IEnumService service = ServiceFactory.getService<IEnumService>();
			EnumItem item = service.getEnumValue("TransformEnum", itemCode);
			return item;
		}
		/// <summary>
		/// 用人员ID获取人员部门信息
		/// </summary>
		/// <param name="personId">人员ID</param>
		/// <returns>部门信息</returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static DepartmentDTO GetDepartmentByPerson(object personId)
		{
			IDepartmentService service = ServiceFactory.getService<IDepartmentService>();
			// Filters departments on the idperson column and keeps the first entry; the count is
			// not checked, so the person must have at least one department.
			DepartmentDTO dto = service.FindList(" idperson='" + ToFilterValue(personId) + "'")[0] as DepartmentDTO;
			return dto;
		}

        /// <summary>
        /// 获取单据默认单据的地区，用于修改单据时默认取数据库中的值
        /// </summary>
        /// <param name="partnerId"></param>
        /// <param name="address"></param>
        /// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
        public static PartnerAddressDTO GetPartnerAddressDTO(object partnerId, string address)
        {
            IPartnerService service = ServiceFactory.getService<IPartnerService>();
            PartnerDTO dto = service.FindById(partnerId);

            // Compares each address's ShipmentAddress with the argument using exact,
            // case-sensitive string equality and returns the first one that matches.
            foreach (PartnerAddressDTO addressDTO in dto.PartnerAddresDTOs)
            {
                if (addressDTO.ShipmentAddress == address)
                {
                    return addressDTO;
                }

            }

            // Reaching this line means no address matched, so the call ends with an exception
            // naming the address and the partner instead of returning null.
            throw new Exception("no " + address + " in " + dto.Name);
        }

		/// <summary>
		/// 由id获得税率
		/// </summary>
		[AjaxMethod]
        public static Double GetTaxRate(object id)
		{
			IEnumService service = ServiceFactory.getService<IEnumService>();
			// The tax rate is stored as the Name of an enum item, so a name such as "17" becomes
			// 17.0; the parse follows the current culture, and a non-numeric name throws.
			return Convert.ToDouble(service.getEnumItem(id.ToString()).Name);
		}
		/// <summary>
		/// 由id获得UnitDTO
		/// </summary>
		[AjaxMethod]
		public static UnitDTO GetUnitDTO(object id)
		{
			IUnitService service= ServiceFactory.getService(typeof(IUnitService)) as IUnitService ;
			UnitDTO dto = service.FindById(id);
			return dto;
		}
		/// <summary>
		/// 根据传入id查找其下所有的计量单位
		/// </summary>
		/// <param name="id">传入id</param>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static UFTable GetUintTable(object id)
		{
			IUnitService service = ServiceFactory.getService<IUnitService>();
			// Returns every unit of the group as a table ordered by ChangeRate, largest first;
			// GetQuantity builds the same table and depends on this order.
			string filter = "idunitgroup = '" + ToFilterValue(id) + " ' order by changerate desc";
			UFTable tb = service.FindTable(filter);
			return tb;
		}
		/// <summary>
		/// 由物料和单位得到条码
		/// </summary>
		/// <param name="vendorID"></param>
		/// <param name="inventoryID"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static string GetVendorInventoryCode(object vendorID, object inventoryID)
		{
			IPriceStrategyService service = ServiceFactory.getService<IPriceStrategyService>();
			// vendorID and inventoryID must be non-null because ToString is called on them; only
			// the InventoryCode of the returned price DTO reaches the caller.
			VendorInventoryPriceDTO vendorInventory = service.GetVendorInventoryCode(vendorID.ToString(), inventoryID.ToString());
			return vendorInventory.InventoryCode;
		}

		[AjaxMethod, AjaxPreventInjection(true)]
		public static string GetSingleVendorInventoryCode(object vendorID, object inventoryID, object unitID)
		{
			IPriceStrategyService service = ServiceFactory.getService<IPriceStrategyService>();
			// Same lookup as GetVendorInventoryCode, narrowed further by unit.
			VendorInventoryPriceDTO vendorInventory = service.GetVendorInventoryCode(vendorID.ToString(), inventoryID.ToString(), unitID.ToString());
			return vendorInventory.InventoryCode;
		}

		/// <summary>
		/// 由物料得到条码
		/// </summary>
		/// <param name="inventoryID"></param>
		/// <returns></returns>
		[AjaxMethod]
		public static VendorInventoryPriceDTO GetVendorInventoryDTO(object inventoryID)
		{
			IPriceStrategyService service = ServiceFactory.getService<IPriceStrategyService>();
			VendorInventoryPriceDTO vendorInventory = service.FindVendorInventoryById(inventoryID.ToString());
			return vendorInventory;
		}
		/// <summary>
		/// 由单据和变动数得到真实的数量
		/// 主单位数量：= 1个单位的数量*主单位的换算率
		/// </summary>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static double GetQuantity(object IdunitGroup, double[] Quantity, object Idunit)
		{
			// Converts quantities entered for each unit of a group into an amount expressed in the
			// unit Idunit.
			IUnitService service = ServiceFactory.getService<IUnitService>();
			string filter = "idunitgroup = '" + ToFilterValue(IdunitGroup) + " ' order by changerate desc";
			UFTable tb = service.FindTable(filter);
			double unitChangeRate = Convert.ToDouble(service.FindById(Idunit).ChangeRate);
			double mainUnitQuantity = 0d;
			// Quantity is matched to the group's units by position, in descending ChangeRate
			// order, so it must have at least as many entries as the group has units.
			for (int i = 0; i < tb.DataTable.Rows.Count; i++)
			{
				// Example: rates 12 and 1 with Quantity {2, 5} give 2*12 + 5*1 = 29 base units.
				mainUnitQuantity += Convert.ToDouble(tb.DataTable.Rows[i]["ChangeRate"].ToString()) * Quantity[i];
			}
			// Continuing the example, an Idunit rate of 12 gives 29 / 12 ≈ 2.4167, and a rate of 1
			// gives 29; a zero rate gives infinity or NaN, because this is double division.
			return mainUnitQuantity / unitChangeRate;
		}

		/// <summary>
		/// 由条码得到条码信息
		/// </summary>
		/// <param name="barCode"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static InvBarCodeDTO GetBarCodeDTO(string barCode)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			// Takes the first bar code record whose barCode matches exactly, so the bar code must
			// exist.
			InvBarCodeDTO dto = service.FindInventoryBarCodeDTO("barCode='" + ToFilterValue(barCode) + "'")[0] as InvBarCodeDTO;
			return dto;
		}
		/// <summary>
		/// 由物料和单位得到条码Object
		/// </summary>
		/// <param name="inventoryID"></param>
		/// <param name="unitID"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static InvBarCodeDTO GetBarCodeDTOByID(object inventoryID, object unitID)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			// Both the inventory and the unit must match; the first record found is returned.
			string filter = " idinventorydto='" + ToFilterValue(inventoryID) + "' and idunit='" + ToFilterValue(unitID) + "'";
			InvBarCodeDTO dto = service.FindInventoryBarCodeDTO(filter)[0] as InvBarCodeDTO;
			return dto;
		}

		/// <summary>
		/// 由物料和单位得到条码...
		/// </summary>
		/// <param name="inventoryID"></param>
		/// <param name="unitID"></param>
		/// <param name="freeItem0"></param>
		/// <param name="freeItem1"></param>
		/// <param name="freeItem2"></param>
		/// <param name="freeItem3"></param>
		/// <param name="freeItem4"></param>
		/// <param name="freeItem5"></param>
		/// <param name="freeItem6"></param>
		/// <param name="freeItem7"></param>
		/// <param name="freeItem8"></param>
		/// <param name="freeItem9"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static IList<InvBarCodeDTO> GetInventoryBarCodes(object inventoryID, object unitID, string freeItem0, string freeItem1, string freeItem2, string freeItem3, string freeItem4, string freeItem5, string freeItem6, string freeItem7, string freeItem8, string freeItem9)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			List<string> filterList = new List<string>();
			// The inventory condition is always present; the unit condition is added only when
			// unitID is non-null and its text is non-empty, so a blank unit matches any unit.
			filterList.Add("IdinventoryDTO='" + ToFilterValue(inventoryID) + "'");
			if (unitID != null && !string.IsNullOrEmpty(unitID.ToString()))
			{
				filterList.Add("Idunit='" + ToFilterValue(unitID) + "'");
			}
			// Each free item adds one condition. A given value must match exactly, and a blank
			// value requires the stored field to be null or empty, so a blank is not a wildcard.
			// For example, freeItem0 "Red" with the other nine blank selects only bar codes whose
			// freeItem0 is Red and whose other free items are all unset.
			if (!string.IsNullOrEmpty(freeItem0))
			{
				filterList.Add("freeItem0='" + ToFilterValue(freeItem0) + "'");
			}
			else
			{
				filterList.Add("(freeItem0 is null or freeItem0 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem1))
			{
				filterList.Add("freeItem1='" + ToFilterValue(freeItem1) + "'");
			}
			else
			{
				filterList.Add("(freeItem1 is null or freeItem1 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem2))
			{
				filterList.Add("freeItem2='" + ToFilterValue(freeItem2) + "'");
			}
			else
			{
				filterList.Add("(freeItem2 is null or freeItem2 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem3))
			{
				filterList.Add("freeItem3='" + ToFilterValue(freeItem3) + "'");
			}
			else
			{
				filterList.Add("(freeItem3 is null or freeItem3 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem4))
			{
				filterList.Add("freeItem4='" + ToFilterValue(freeItem4) + "'");
			}
			else
			{
				filterList.Add("(freeItem4 is null or freeItem4 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem5))
			{
				filterList.Add("freeItem5='" + ToFilterValue(freeItem5) + "'");
			}
			else
			{
				filterList.Add("(freeItem5 is null or freeItem5 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem6))
			{
				filterList.Add("freeItem6='" + ToFilterValue(freeItem6) + "'");
			}
			else
			{
				filterList.Add("(freeItem6 is null or freeItem6 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem7))
			{
				filterList.Add("freeItem7='" + ToFilterValue(freeItem7) + "'");
			}
			else
			{
				filterList.Add("(freeItem7 is null or freeItem7 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem8))
			{
				filterList.Add("freeItem8='" + ToFilterValue(freeItem8) + "'");
			}
			else
			{
				filterList.Add("(freeItem8 is null or freeItem8 = '')");
			}
			if (!string.IsNullOrEmpty(freeItem9))
			{
				filterList.Add("freeItem9='" + ToFilterValue(freeItem9) + "'");
			}
			else
			{
				filterList.Add("(freeItem9 is null or freeItem9 = '')");
			}

			// Joins the conditions with AND, giving 11 or 12 of them depending on whether a unit
			// was given.
			string filter = string.Join(" AND ", filterList.ToArray());
			IList list = service.FindInventoryBarCodeDTO(filter);
			IList<InvBarCodeDTO> result = new List<InvBarCodeDTO>();
			// Copies the untyped service list into a typed list; each entry is cast, so the
			// service must return InvBarCodeDTO objects.
			foreach (InvBarCodeDTO entry in list)
			{
				result.Add(entry);
			}
			return result;
		}

		/// <summary>
		/// 由部门ID得到部门DTO
		/// </summary>
		[AjaxMethod]
		public static DepartmentDTO GetDepartmentDTO(object id)
		{
			IDepartmentService service = ServiceFactory.getService<IDepartmentService>();

			DepartmentDTO dto = service.FindById(id);

			return dto;
		}

		/// <summary>
		/// 由人员ID得到人员DTO
		/// </summary>
		[AjaxMethod]
		public static PersonDTO GetPersonDTO(object id)
		{
			IPersonService service = ServiceFactory.getService<IPersonService>();

			PersonDTO dto = service.FindById(id);

			return dto;
		}

		/// <summary>
		/// 由往来单位ID得到往来单位DTO
		/// </summary>
		[AjaxMethod]
		public static PartnerDTO GetPartnerDTO(object id)
		{
			IPartnerService service = ServiceFactory.getService<IPartnerService>();

			PartnerDTO dto = service.FindById(id);

			return dto;
		}

		[AjaxMethod]
		public static PartnerAddressDTO GetDefaultPartnerAddressDTO(object partnerId)
		{
			IPartnerService service = ServiceFactory.getService<IPartnerService>();
			PartnerDTO dto = service.FindById(partnerId);
			PartnerAddressDTO partnerAddressDTO = null;

			// Picks the first address flagged IsDefaultAddress; any later address flagged as
			// default is ignored.
			foreach (PartnerAddressDTO addressDTO in dto.PartnerAddresDTOs)
			{
				if (addressDTO.IsDefaultAddress)
				{
					partnerAddressDTO = addressDTO;
					break;
				}
			}

			// A partner with no default address raises a generic exception rather than returning
			// null.
			if (partnerAddressDTO == null)
				throw new Exception("Error");

			return partnerAddressDTO;
		}


		/// <summary>
		/// 由物料ID得到物料DTO
		/// </summary>
		[AjaxMethod]
		public static InventoryDTO GetInventoryDTO(object id)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();

			InventoryDTO dto = service.FindById(id);

			return dto;
		}

		/// <summary>
		/// Has no AjaxMethod attribute, so only server code calls it; it matches
		/// VoucherTypeDTO.Code exactly and returns the first result.
		/// </summary>
		public static VoucherTypeDTO GetVoucherTypeByCode(string code)
		{
			IVoucherTypeService service = ServiceFactory.getService<IVoucherTypeService>();
			IList list = service.FindList(" [VoucherTypeDTO].Code='" + ToFilterValue(code) + "'");
			VoucherTypeDTO dto = list[0] as VoucherTypeDTO;

			return dto;
		}

		/// <summary>
		/// 由计量单位组获得辅计量单位
		/// </summary>
		/// <param name="unitGroupId"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static UnitDTO GetSecondaryUnit(object unitGroupId)
		{
			IUnitService service = ServiceFactory.getService<IUnitService>();					
			// isMainUnit=0 selects non-main units; when a group has several, whichever the service
			// lists first is returned.
			UnitDTO dto = service.FindList(" UnitDTO.isMainUnit=0 and idUnitGroup='" + ToFilterValue(unitGroupId.ToString()) +"'")[0] as UnitDTO;
			return dto;
		}
		/// <summary>
		/// 由计量单位组获得主计量单位
		/// </summary>
		/// <param name="unitGroupId"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static UnitDTO GetMainUnit(object unitGroupId)
		{
			IUnitService service = ServiceFactory.getService<IUnitService>();
			// The main unit is the row with isMainUnit = 1; IsMainUnit compares the ID of this
			// unit with the caller's unit.
			UnitDTO dto = service.FindList(" UnitDTO.isMainUnit = 1 and idUnitGroup = '" + ToFilterValue(unitGroupId.ToString())+"'")[0] as UnitDTO;
			return dto;
		}

		/// <summary>
		/// 由客户+物料+单位得到客户物料条码DTO
		/// </summary>
		/// <param name="customerID"></param>
		/// <param name="inventoryID"></param>
		/// <param name="unitID"></param>
		/// <returns></returns>
		[AjaxMethod]
		public static CustomerInventoryPriceDTO GetSingleCustomerInventoryCodeDTO(object customerID, object inventoryID, object unitID)
		{
			IPriceStrategyService service = ServiceFactory.getService<IPriceStrategyService>();

			CustomerInventoryPriceDTO dto = service.GetCustomerInventoryCode(customerID, inventoryID, unitID);

			return dto;
		}

		/// <summary>
		/// 由客户+物料得到客户物料条码DTO
		/// </summary>
		/// <param name="customerID"></param>
		/// <param name="inventoryID"></param>
		/// <returns></returns>
		[AjaxMethod]
		public static CustomerInventoryPriceDTO GetCustomerInventoryCodeDTO(object customerID, object inventoryID)
		{
			IPriceStrategyService service = ServiceFactory.getService<IPriceStrategyService>();

			CustomerInventoryPriceDTO dto = service.GetCustomerInventoryCode(customerID, inventoryID);

			return dto;
		}

		[AjaxMethod]
		public static PartnerDTO GetPartner(object id)
		{
			IPartnerService service = ServiceFactory.getService<IPartnerService>();
			return service.FindById(id);
		}
		/// <summary>
		/// 根据指定的计量单位组查询其所有的计量单位
		/// </summary>
		/// <param name="idGroup"></param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static IList GetAllUnitByGroup(object idGroup)
		{
			IUnitService service = ServiceFactory.getService<IUnitService>();			    
            // Unlike GetUintTable, this returns unit DTOs as a list in the service's own order,
            // with no sorting.
            return service.FindList("idUnitGroup='" + ToFilterValue(idGroup) + "'");			
		}
		/// <summary>
		/// 本币转原币汇率
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static decimal? FromNativeToOriginalitys(decimal? amount, string calcType, decimal?    exchangeRate)
		{
			// With "positive", the native amount is divided by the rate, so 700 at rate 7 gives
			// 100. Any other calcType, null included, multiplies instead. A null amount or rate
			// yields null through lifted decimal operators, and a zero rate with "positive" throws
			// DivideByZeroException.
			if (calcType == "positive")
			{
				return amount / exchangeRate;
			}
			else
			{
				return amount * exchangeRate;
			}
		}
		/// <summary>
		/// 原币转本币汇率
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static decimal? FromOriginalityToNatives(decimal? origAmount, string calcType, decimal? exchangeRate)
		{
			// Reverses FromNativeToOriginalitys: with "positive", 100 at rate 7 gives 700; any
			// other calcType divides by the rate.
			if (calcType == "positive")
			{
				return origAmount * exchangeRate;
			}
			else
			{
				return origAmount / exchangeRate;
			}
		}
		/// <summary>
		/// 换算率类型
		/// </summary>
		/// <param name="inventoryID"></param>
		/// <returns></returns>
		[AjaxMethod]
		public string GetUnitChangeType(object inventoryID)
		{
			// Starts as an empty string, which is also the result when the inventory has no unit
			// group or the group has no non-main unit; otherwise it becomes the ChangeType code of
			// the first non-main unit.
			string unitChangeType = string.Empty;
			IInventoryService serviceInv = ServiceFactory.getService<IInventoryService>();
			IUnitService serviceUnit = ServiceFactory.getService<IUnitService>();
			InventoryDTO inventoryDTO = serviceInv.FindById(inventoryID);
			if (inventoryDTO.IdunitGroup != null && inventoryDTO.IdunitGroup.ToString().Length > 0)
			{
				IList list = serviceUnit.FindList("UnitDTO.isMainUnit = '0' and UnitDTO.idUnitGroup = '" + inventoryDTO.IdunitGroup + "'");
				if (list.Count > 0)
				{
					unitChangeType = (list[0] as UnitDTO).ChangeType.Code;
				}
			}
			return unitChangeType;
		}

		/// <summary>
		/// 获得物料是不是批管理
		/// </summary>
		/// <param name="id">物料Id</param>
		/// <returns>是否批管理</returns>
		[AjaxMethod]
		public static bool GetIsBatch(object id)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			return service.FindById(id).IsBatch;
		}

		/// <summary>
		/// 获得物料是否有过期日期
		/// </summary>
		/// <param name="id">物料Id</param>
		/// <returns>是否过期</returns>
		[AjaxMethod]
		public static bool GetIsExpiryDate(object id)
		{
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			return service.FindById(id).IsQualityPeriod;
		}

		/// <summary>
		/// 获取业务类型
		/// </summary>
		/// <param name="code">业务类型编号</param>
		/// <returns></returns>
		[AjaxMethod, AjaxPreventInjection(true)]
		public static BusiTypeDTO GetBusinessType(string code)
		{
			IBusiTypeService service = ServiceFactory.getService<IBusiTypeService>();
			IList list = service.FindList(" BusiTypeDTO.Code='" + ToFilterValue(code) + "' ");
			// When no business type has the code, the result is a new, empty BusiTypeDTO rather
			// than null, so callers must test its fields.
			BusiTypeDTO busiTypeDTO = new BusiTypeDTO();
			if (list.Count > 0)
			{
				busiTypeDTO = list[0] as BusiTypeDTO;
			}
			return busiTypeDTO;
		}

		[AjaxMethod]
		public static int GetBOMDepth(object BomID)
		{
			IBOMService service = ServiceFactory.getService<IBOMService>();
			return service.GetBOMDepth(BomID);
		}

		[AjaxMethod]
		public static int GetBomDepthWithoutPhantom(object bomID, string isNeedAudit)
		{
			// Convert.ToBoolean accepts "true" or "false" in any case and maps null to false; any
			// other text throws FormatException.
			bool isNA = Convert.ToBoolean(isNeedAudit);
			IBOMService service = ServiceFactory.getService<IBOMService>();
			return service.GetBomDepthWithoutPhantom(bomID, isNA);
		}

		[AjaxMethod, AjaxPreventInjection(true)]
		public static PersonDTO GetDtoByCodeName(string dtoName, string CodeName)
		{
			IPersonService service = ServiceFactory.getService<IPersonService>();
			// Matches a person whose code or name equals CodeName and who is both enabled and
			// flagged as a salesman.
			UFTable utp = service.FindTable(" (PersonDTO.Code='" + ToFilterValue(CodeName) + "' or PersonDTO.Name='" + ToFilterValue(CodeName) + "') and PersonDTO.Disabled = 0 and PersonDTO.IsSalesman = 1");

			PersonDTO dto = new PersonDTO();
			// Returns the first matching row converted into a PersonDTO, or null when nothing
			// matches; the new PersonDTO only serves as the target for getDTO.
			if (utp.Count > 0)
				return utp.getDTO(dto, 0) as PersonDTO;
			return null;
		}

		[AjaxMethod, AjaxPreventInjection(true)]
		public Dictionary<string, string> GetFreeItemsByInvBarCode(string invBarCode)
		{
			Dictionary<string, string> freeItemList = new Dictionary<string, string>();

			#region 判断此条码所属物料是否有启用自由项
			IInventoryService service = ServiceFactory.getService<IInventoryService>();
			// An unknown bar code leaves the dictionary empty.
			IList barCodeList = service.FindInventoryBarCodeDTO(" barCode = '" + ToFilterValue(invBarCode) + "'");
			if (barCodeList.Count > 0)
			{
				InvBarCodeDTO invBarCodeDTO = barCodeList[0] as InvBarCodeDTO;
				InventoryDTO inventoryDTO = service.FindById(invBarCodeDTO.IdinventoryDTO);
				// Covers free items 0 to 9. Each value comes from the bar code's FreeItem field,
				// trimmed, or empty when null. It is added under a lowercase freeitem key only
				// when the inventory's userfreeitem field for that index reads "1". For example,
				// if only userfreeitem2 is "1", the dictionary holds just freeitem2.
				for (int i = 0; i < 10; i++)
				{
					string ufItemItem = "FreeItem" + i.ToString();
					string ufItem = "freeitem" + i.ToString();
					string ufItemValue = invBarCodeDTO.GetDynamicFieldValue(ufItemItem) == null ? "" : invBarCodeDTO.GetDynamicFieldValue(ufItemItem).ToString().Trim();
					if (inventoryDTO.GetDynamicFieldValue("userfreeitem" + i.ToString()).ToString() == "1")
					{
						freeItemList.Add(ufItem, ufItemValue);
					}
				}
			}
			#endregion
			return freeItemList;
		}

		[AjaxMethod]
		public static BusiTypeDTO GetBusinessTypeByID(object ID)
		{
			IBusiTypeService service =ServiceFactory.getService<IBusiTypeService>();
            BusiTypeDTO dto = service.FindById(ID);
            return dto;
		}

		[AjaxMethod]
		public bool IsFixable(object inventoryID)
		{
			InventoryDTO inventoryDTO = GetInventoryDTO(inventoryID);
			IUnitService serviceUnit = ServiceFactory.getService<IUnitService>();
			if (inventoryDTO.IdunitGroup != null && inventoryDTO.IdunitGroup.ToString().Length > 0)
			{
				IList list = serviceUnit.FindList("isMainUnit=0 and idUnitGroup = '" + inventoryDTO.IdunitGroup + "'");
				// The result is true only when the group has a non-main unit and the ChangeType
				// code of the first one is "01"; an inventory without a unit group gives false.
				if(list.Count > 0 && ((UnitDTO)list[0]).ChangeType.Code == "01")
				{
					return true;
				}
			}
			return false;
		}
		[AjaxMethod]
		public bool IsMainUnit(string inventoryID, string unitID)
		{
			InventoryDTO inventoryDTO = GetInventoryDTO(inventoryID);
			// An inventory without a unit group is treated as using its main unit, whatever unitID
			// is.
			if (inventoryDTO.IdunitGroup == null ||(inventoryDTO.IdunitGroup.ToString()=="") )
			{
				return true;
			}
			// IDs are compared as strings, so unitID must use the same text form as the main
			// unit's ID.
			if(GetMainUnit(inventoryDTO.IdunitGroup).ID.ToString()!= unitID)
			{
				return false;
			}
			return true;
		}

		[AjaxMethod]
		public bool IsSingleUnit(object inventoryID)
		{
			InventoryDTO inventoryDTO = GetInventoryDTO(inventoryID);
			return inventoryDTO.IsSingleUnit;
		}

		private static string ToFilterValue(object value)
		{
			// Doubles each single quote so the value stays inside the quoted literal of a filter,
			// so a'b becomes a''b; null returns null, which concatenates as empty text.
			return value == null ? null : value.ToString().Replace("'", "''");
		}
	}
}
