/*
 * Holds one settlement-voucher selection row for logistics piece wages. It records the source
 * voucher identity, the dispatch and signing record ids, driver, vehicle, customer, district,
 * logistics and signing status, inventory and lot, and signed and unsigned quantities with their
 * units. Every property pairs a private field with a setter that passes the field name, old value
 * and new value to the inherited ToChanged before storing. Related values, such as an id, its DTO
 * and its display name, are independent fields that nothing here keeps in step. Only InventoryCode
 * and InventorySpecification compute anything: they fall back to the Inventory object when their
 * own field is null.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.WL.DTO
{
    /// <summary>
    /// 用于查询派车单签收记录及运单(客户)计件明细（无OU）且来源于TMS传输的结算凭证的数据实体
    /// </summary>
    [Serializable]
    public class SelectForLogisticsPieceWageSettleVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Tms Id
        /// </summary>
        private object idTms;
        /// <summary>
        /// IdTms is typed object, so any boxed id can be stored; the setter records the old value
        /// before replacing it.
        /// </summary>
        public object IdTms
        {
            get { return this.idTms; }
            set { this.ToChanged("idTms", this.idTms, value); this.idTms = value; }
        }

        /// <summary>
        /// 凭证类型Id
        /// </summary>
        private object sourceVoucherTypeId;
        /// <summary>
        /// SourceVoucherTypeId, SourceVoucherType and SourceVoucherTypeName are three separate
        /// fields. Changing the id leaves the DTO and the name as they were, so a caller that
        /// changes one has to set the others itself to keep them consistent.
        /// </summary>
        public object SourceVoucherTypeId
        {
            get { return this.sourceVoucherTypeId; }
            set { this.ToChanged("sourceVoucherTypeId", this.sourceVoucherTypeId, value); this.sourceVoucherTypeId = value; }
        }

        /// <summary>
        /// 凭证类型
        /// </summary>
        private VoucherTypeDTO sourceVoucherType;
        /// <summary>
        /// Holds the full voucher type object, kept apart from the id in SourceVoucherTypeId.
        /// </summary>
        public VoucherTypeDTO SourceVoucherType
        {
            get { return this.sourceVoucherType; }
            set { this.ToChanged("sourceVoucherType", this.sourceVoucherType, value); this.sourceVoucherType = value; }
        }
        /// <summary>
        /// 凭证类型名称
        /// </summary>
        private string sourceVoucherTypeName;
        /// <summary>
        /// Display name kept as its own string; it is not read from SourceVoucherType.
        /// </summary>
        public string SourceVoucherTypeName
        {
            get { return this.sourceVoucherTypeName; }
            set { this.ToChanged("sourceVoucherTypeName", this.sourceVoucherTypeName, value); this.sourceVoucherTypeName = value; }
        }


        /// <summary>
        /// 业务凭证Id(TMS运单Id)
        /// </summary>
        private object sourceVoucherID;
        /// <summary>
        /// Typed object like the other ids here, so an id of any numeric or string type fits
        /// without conversion.
        /// </summary>
        public object SourceVoucherID
        {
            get { return this.sourceVoucherID; }
            set { this.ToChanged("sourceVoucherID", this.sourceVoucherID, value); this.sourceVoucherID = value; }
        }
        /// <summary>
        /// 业务凭证明细Id
        /// </summary>
        private object sourceVoucherDetailId;
        /// <summary>
        /// Detail-level id stored next to SourceVoucherID; nothing in this class checks that the
        /// detail belongs to that voucher.
        /// </summary>
        public object SourceVoucherDetailId
        {
            get { return this.sourceVoucherDetailId; }
            set { this.ToChanged("sourceVoucherDetailId", this.sourceVoucherDetailId, value); this.sourceVoucherDetailId = value; }
        }

        /// <summary>
        /// 业务凭证编码
        /// </summary>
        private string sourceVoucherCode;
        /// <summary>
        /// Plain string; null and empty values are stored as given.
        /// </summary>
        public string SourceVoucherCode
        {
            get { return this.sourceVoucherCode; }
            set { this.ToChanged("sourceVoucherCode", this.sourceVoucherCode, value); this.sourceVoucherCode = value; }
        }
        /// <summary>
        /// 业务凭证日期
        /// </summary>
        private DateTime? sourceVoucherDate;
        /// <summary>
        /// Nullable, so a row without a voucher date keeps null instead of a default DateTime.
        /// </summary>
        public DateTime? SourceVoucherDate
        {
            get { return this.sourceVoucherDate; }
            set { this.ToChanged("sourceVoucherDate", this.sourceVoucherDate, value); this.sourceVoucherDate = value; }
        }

        /// <summary>
        /// 关联TMS的系统单号(来源TMS的销售单号)
        /// </summary>
        private string saleOrderCode;
        /// <summary>
        /// Stored apart from SourceVoucherCode; both codes are kept exactly as given.
        /// </summary>
        public string SaleOrderCode
        {
            get { return this.saleOrderCode; }
            set { this.ToChanged("saleOrderCode", this.saleOrderCode, value); this.saleOrderCode = value; }
        }





        /// <summary>
        /// 车辆派遣(派车单明细)Id
        /// </summary>
        private object shipmentVehicleDetailId;
        /// <summary>
        /// Together with DistributionSignRecordId, this names the dispatch line and the signing
        /// record of the row. Both are typed object and set independently.
        /// </summary>
        public object ShipmentVehicleDetailId
        {
            get { return this.shipmentVehicleDetailId; }
            set { this.ToChanged("shipmentVehicleDetailId", this.shipmentVehicleDetailId, value); this.shipmentVehicleDetailId = value; }
        }

        /// <summary>
        /// 配送签收记录Id
        /// </summary>
        private object distributionSignRecordId;
        /// <summary>
        /// Stored as given; no lookup of the signing record happens in this class.
        /// </summary>
        public object DistributionSignRecordId
        {
            get { return this.distributionSignRecordId; }
            set { this.ToChanged("distributionSignRecordId", this.distributionSignRecordId, value); this.distributionSignRecordId = value; }
        }



        /// <summary>
        /// 司机Id
        /// </summary>
        private object idPerson;
        /// <summary>
        /// IdPerson, Person and PersonName form the driver triad. Each setter touches only its own
        /// field, so setting IdPerson does not clear a Person already loaded for another driver.
        /// </summary>
        public object IdPerson
        {
            get { return this.idPerson; }
            set { this.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        /// <summary>
        /// 司机
        /// </summary>
        private PersonDTO person;
        /// <summary>
        /// Full person object; reading it does no lookup from IdPerson.
        /// </summary>
        public PersonDTO Person
        {
            get { return this.person; }
            set { this.ToChanged("person", this.person, value); this.person = value; }
        }

        /// <summary>
        /// 司机名称
        /// </summary>
        private string personName;
        /// <summary>
        /// Display text for the driver, kept apart from Person.
        /// </summary>
        public string PersonName
        {
            get { return this.personName; }
            set { this.ToChanged("personName", this.personName, value); this.personName = value; }
        }

        /// <summary>
        /// 车辆Id
        /// </summary>
        private object idCar;
        /// <summary>
        /// Vehicle id, stored apart from Car and CarName in the same way as the driver fields.
        /// </summary>
        public object IdCar
        {
            get { return this.idCar; }
            set { this.ToChanged("idCar", this.idCar, value); this.idCar = value; }
        }

        /// <summary>
        /// 车辆
        /// </summary>
        private TruckDTO car;
        /// <summary>
        /// TruckDTO for the vehicle; it is not filled from IdCar here.
        /// </summary>
        public TruckDTO Car
        {
            get { return this.car; }
            set { this.ToChanged("car", this.car, value); this.car = value; }
        }

        /// <summary>
        /// 车辆名称
        /// </summary>
        private string carName;
        /// <summary>
        /// Vehicle display text, stored as given.
        /// </summary>
        public string CarName
        {
            get { return this.carName; }
            set { this.ToChanged("carName", this.carName, value); this.carName = value; }
        }

        /// <summary>
        /// 车辆来源(自营/合作车辆)
        /// </summary>
        private EnumItem carSourceEnum;
        /// <summary>
        /// The vehicle source is kept as an EnumItem only; no string code form is stored beside it.
        /// </summary>
        public EnumItem CarSourceEnum
        {
            get { return this.carSourceEnum; }
            set { this.ToChanged("carSourceEnum", this.carSourceEnum, value); this.carSourceEnum = value; }
        }


        /// <summary>
        /// 客户Id
        /// </summary>
        private object idCustomer;
        /// <summary>
        /// Customer id, object and name follow the same independent triad as the driver and
        /// vehicle.
        /// </summary>
        public object IdCustomer
        {
            get { return this.idCustomer; }
            set { this.ToChanged("idCustomer", this.idCustomer, value); this.idCustomer = value; }
        }

        /// <summary>
        /// 客户
        /// </summary>
        private PartnerDTO customer;
        /// <summary>
        /// PartnerDTO for the customer; it is not loaded from IdCustomer here.
        /// </summary>
        public PartnerDTO Customer
        {
            get { return this.customer; }
            set { this.ToChanged("customer", this.customer, value); this.customer = value; }
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        private string customerName;
        /// <summary>
        /// Customer display name, kept apart from Customer.
        /// </summary>
        public string CustomerName
        {
            get { return this.customerName; }
            set { this.ToChanged("customerName", this.customerName, value); this.customerName = value; }
        }


        /// <summary>
        /// 送货地区
        /// </summary>
        private DistrictDTO district;
        /// <summary>
        /// District has an object and a name, but no id property of its own in this class.
        /// </summary>
        public DistrictDTO District
        {
            get { return this.district; }
            set { this.ToChanged("district", this.district, value); this.district = value; }
        }

        /// <summary>
        /// 送货地区名称
        /// </summary>
        private string districtName;
        /// <summary>
        /// Name kept apart from District; changing District leaves it as it was.
        /// </summary>
        public string DistrictName
        {
            get { return this.districtName; }
            set { this.ToChanged("districtName", this.districtName, value); this.districtName = value; }
        }


        /// <summary>
        /// 物流状态(TMS派车单中用于签收的枚举)
        /// </summary>
        private EnumItem logisticsStatus;
        /// <summary>
        /// LogisticsStatus and SignedResason hold EnumItem values; both setters report the previous
        /// item to ToChanged.
        /// </summary>
        public EnumItem LogisticsStatus
        {
            get { return this.logisticsStatus; }
            set { this.ToChanged("logisticsStatus", this.logisticsStatus, value); this.logisticsStatus = value; }
        }

        /// <summary>
        /// 签收日期(TMS派车签收中签收时间)
        /// </summary>
        private DateTime? signingDate;
        /// <summary>
        /// Nullable signing date; null means no signing time was set on the row.
        /// </summary>
        public DateTime? SigningDate
        {
            get { return this.signingDate; }
            set { this.ToChanged("signingDate", this.signingDate, value); this.signingDate = value; }
        }


        /// <summary>
        /// 签收异常原因Enum
        /// </summary>
        private EnumItem signedResason;
        /// <summary>
        /// Kept apart from SignedResasonEnum and SignedResasonEnumName further down; none of the
        /// three updates the others.
        /// </summary>
        public EnumItem SignedResason
        {
            get { return this.signedResason; }
            set { this.ToChanged("signedResason", this.signedResason, value); this.signedResason = value; }
        }


        /// <summary>
        /// 存货Id
        /// </summary>
        private object idInventory;
        /// <summary>
        /// Inventory id, stored apart from Inventory. The code and specification fallbacks below
        /// read Inventory, not this id.
        /// </summary>
        public object IdInventory
        {
            get { return this.idInventory; }
            set { this.ToChanged("idInventory", this.idInventory, value); this.idInventory = value; }
        }

        /// <summary>
        /// 存货
        /// </summary>
        private InventoryDTO inventory;
        /// <summary>
        /// When this is null, InventoryCode and InventorySpecification return null unless their own
        /// fields are set.
        /// </summary>
        public InventoryDTO Inventory
        {
            get { return this.inventory; }
            set { this.ToChanged("inventory", this.inventory, value); this.inventory = value; }
        }

        /// <summary>
        /// 存货名称
        /// </summary>
        private string inventoryName;
        /// <summary>
        /// Stored name only; unlike InventoryCode, it has no fallback to Inventory.
        /// </summary>
        public string InventoryName
        {
            get { return this.inventoryName; }
            set { this.ToChanged("inventoryName", this.inventoryName, value); this.inventoryName = value; }
        }

        /// <summary>
        /// 存货编码
        /// </summary>
        private string inventoryCode;
        public string InventoryCode
        {
            // Returns the stored code when it is not null, otherwise Inventory.Code, otherwise
            // null. For example, a null field with Inventory.Code "A01" gives "A01". An
            // empty-string field gives "", because ?? only skips null.
            get { return this.inventoryCode ?? (this.Inventory != null ? this.Inventory.Code : null); }
            // The setter hands ToChanged the raw field. So after a fallback read, the reported old
            // value is still null, not the Inventory code the getter showed.
            set { this.ToChanged("inventoryCode", this.inventoryCode, value); this.inventoryCode = value; }
        }

        /// <summary>
        /// 存货型号描述
        /// </summary>
        private string inventorySpecification;
        public string InventorySpecification
        {
            // Same fallback as InventoryCode: the stored specification when not null, else
            // Inventory.Specification, else null.
            get { return this.inventorySpecification ?? (this.Inventory != null ? this.Inventory.Specification : null); }
            set { this.ToChanged("inventorySpecification", this.inventorySpecification, value); this.inventorySpecification = value; }
        }

        /// <summary>
        /// 型号Id
        /// </summary>
        private object idInventoryLot;
        /// <summary>
        /// Lot id stored apart from Specification; no lookup links the two.
        /// </summary>
        public object IdInventoryLot
        {
            get { return this.idInventoryLot; }
            set { this.ToChanged("idInventoryLot", this.idInventoryLot, value); this.idInventoryLot = value; }
        }

        /// <summary>
        /// 型号
        /// </summary>
        private string specification;
        /// <summary>
        /// Plain stored string with no fallback, unlike InventorySpecification.
        /// </summary>
        public string Specification
        {
            get { return this.specification; }
            set { this.ToChanged("specification", this.specification, value); this.specification = value; }
        }



        /// <summary>
        /// 签收主数量(TMS签收环节签收的主数量)
        /// </summary>
        private decimal? signedBaseQuantity;
        /// <summary>
        /// The signed base quantity is nullable, so null marks a missing value and stays distinct
        /// from a signed quantity of 0.
        /// </summary>
        public decimal? SignedBaseQuantity
        {
            get { return this.signedBaseQuantity; }
            set { this.ToChanged("signedBaseQuantity", this.signedBaseQuantity, value); this.signedBaseQuantity = value; }
        }

        /// <summary>
        /// 主单位Id
        /// </summary>
        private object signedBaseIdUnit;
        /// <summary>
        /// Base unit id, UnitDTO and name are three independent fields, like the driver triad.
        /// </summary>
        public object SignedBaseIdUnit
        {
            get { return this.signedBaseIdUnit; }
            set { this.ToChanged("signedBaseIdUnit", this.signedBaseIdUnit, value); this.signedBaseIdUnit = value; }
        }

        /// <summary>
        /// 主单位
        /// </summary>
        private UnitDTO signedBaseUnit;
        /// <summary>
        /// UnitDTO for the signed base unit; it is not resolved from SignedBaseIdUnit.
        /// </summary>
        public UnitDTO SignedBaseUnit
        {
            get { return this.signedBaseUnit; }
            set { this.ToChanged("signedBaseUnit", this.signedBaseUnit, value); this.signedBaseUnit = value; }
        }

        /// <summary>
        /// 主单位名称
        /// </summary>
        private string signedBaseUnitName;
        public string SignedBaseUnitName
        {
            get { return this.signedBaseUnitName; }
            set { this.ToChanged("signedBaseUnitName", this.signedBaseUnitName, value); this.signedBaseUnitName = value; }
        }


        /// <summary>
        /// 签收辅数量(TMS签收环节签收的辅数量)
        /// </summary>
        private decimal? signedAuxQuantity;
        /// <summary>
        /// The aux quantity and its unit fields mirror the base set; nothing here converts between
        /// base and aux quantities.
        /// </summary>
        public decimal? SignedAuxQuantity
        {
            get { return this.signedAuxQuantity; }
            set { this.ToChanged("signedAuxQuantity", this.signedAuxQuantity, value); this.signedAuxQuantity = value; }
        }

        /// <summary>
        /// 辅单位Id
        /// </summary>
        private object signedAuxIdUnit;
        public object SignedAuxIdUnit
        {
            get { return this.signedAuxIdUnit; }
            set { this.ToChanged("signedAuxIdUnit", this.signedAuxIdUnit, value); this.signedAuxIdUnit = value; }
        }

        /// <summary>
        /// 辅单位
        /// </summary>
        private UnitDTO signedAuxUnit;
        public UnitDTO SignedAuxUnit
        {
            get { return this.signedAuxUnit; }
            set { this.ToChanged("signedAuxUnit", this.signedAuxUnit, value); this.signedAuxUnit = value; }
        }
        /// <summary>
        /// 辅单位名称
        /// </summary>
        private string signedAuxUnitName;
        public string SignedAuxUnitName
        {
            get { return this.signedAuxUnitName; }
            set { this.ToChanged("signedAuxUnitName", this.signedAuxUnitName, value); this.signedAuxUnitName = value; }
        }



        /// <summary>
        /// 未签收主数量(TMS签收环节未签收的主数量)
        /// </summary>
        private decimal? unSignedBaseQuantity;
        /// <summary>
        /// Unsigned quantities follow the same four-part pattern as the signed ones: quantity, unit
        /// id, unit object and unit name.
        /// </summary>
        public decimal? UnSignedBaseQuantity
        {
            get { return this.unSignedBaseQuantity; }
            set { this.ToChanged("unSignedBaseQuantity", this.unSignedBaseQuantity, value); this.unSignedBaseQuantity = value; }
        }

        /// <summary>
        /// 未签收主单位Id
        /// </summary>
        private object unSignedBaseIdUnit;
        /// <summary>
        /// Unsigned base unit id, set independently of UnSignedBaseUnit and UnSignedBaseUnitName.
        /// </summary>
        public object UnSignedBaseIdUnit
        {
            get { return this.unSignedBaseIdUnit; }
            set { this.ToChanged("unSignedBaseIdUnit", this.unSignedBaseIdUnit, value); this.unSignedBaseIdUnit = value; }
        }


        /// <summary>
        /// 未签收主单位
        /// </summary>
        private UnitDTO unSignedBaseUnit;
        public UnitDTO UnSignedBaseUnit
        {
            get { return this.unSignedBaseUnit; }
            set { this.ToChanged("unSignedBaseUnit", this.unSignedBaseUnit, value); this.unSignedBaseUnit = value; }
        }
        /// <summary>
        /// 主单位名称
        /// </summary>
        private string unSignedBaseUnitName;
        public string UnSignedBaseUnitName
        {
            get { return this.unSignedBaseUnitName; }
            set { this.ToChanged("unSignedBaseUnitName", this.unSignedBaseUnitName, value); this.unSignedBaseUnitName = value; }
        }


        /// <summary>
        /// 未签收辅数量(TMS签收环节未签收的辅数量)
        /// </summary>
        private decimal? unSignedAuxQuantity;
        /// <summary>
        /// The unsigned aux quantity is stored as given; nothing here checks it against the signed
        /// aux quantity.
        /// </summary>
        public decimal? UnSignedAuxQuantity
        {
            get { return this.unSignedAuxQuantity; }
            set { this.ToChanged("unSignedAuxQuantity", this.unSignedAuxQuantity, value); this.unSignedAuxQuantity = value; }
        }

        /// <summary>
        /// 未签收辅单位Id
        /// </summary>
        private object unSignedAuxIdUnit;
        public object UnSignedAuxIdUnit
        {
            get { return this.unSignedAuxIdUnit; }
            set { this.ToChanged("unSignedAuxIdUnit", this.unSignedAuxIdUnit, value); this.unSignedAuxIdUnit = value; }
        }

        /// <summary>
        /// 辅单位
        /// </summary>
        private UnitDTO unSignedAuxUnit;
        public UnitDTO UnSignedAuxUnit
        {
            get { return this.unSignedAuxUnit; }
            set { this.ToChanged("unSignedAuxUnit", this.unSignedAuxUnit, value); this.unSignedAuxUnit = value; }
        }
        /// <summary>
        /// 辅单位名称
        /// </summary>
        private string unSignedAuxUnitName;
        public string UnSignedAuxUnitName
        {
            get { return this.unSignedAuxUnitName; }
            set { this.ToChanged("unSignedAuxUnitName", this.unSignedAuxUnitName, value); this.unSignedAuxUnitName = value; }
        }




        /// <summary>
        /// 签收单位Id1
        /// </summary>
        private object signedIdUnit1;
        /// <summary>
        /// Signed and unsigned units numbered 1 and 2 form a second set of quantity and unit id
        /// pairs. They are separate from the base and aux fields and have no unit objects or names.
        /// </summary>
        public object SignedIdUnit1
        {
            get { return this.signedIdUnit1; }
            set { this.ToChanged("signedIdUnit1", this.signedIdUnit1, value); this.signedIdUnit1 = value; }
        }
        /// <summary>
        /// 签收单位数量1
        /// </summary>
        private decimal? signedQuantity1;
        public decimal? SignedQuantity1
        {
            get { return this.signedQuantity1; }
            set { this.ToChanged("signedQuantity1", this.signedQuantity1, value); this.signedQuantity1 = value; }
        }

        /// <summary>
        /// 签收单位Id2
        /// </summary>
        private object signedIdUnit2;
        /// <summary>
        /// Second signed unit id, paired only by name with SignedQuantity2.
        /// </summary>
        public object SignedIdUnit2
        {
            get { return this.signedIdUnit2; }
            set { this.ToChanged("signedIdUnit2", this.signedIdUnit2, value); this.signedIdUnit2 = value; }
        }
        /// <summary>
        /// 签收单位数量2
        /// </summary>
        private decimal? signedQuantity2;
        /// <summary>
        /// Stored as given; no total or difference is computed from the numbered quantities.
        /// </summary>
        public decimal? SignedQuantity2
        {
            get { return this.signedQuantity2; }
            set { this.ToChanged("signedQuantity2", this.signedQuantity2, value); this.signedQuantity2 = value; }
        }

        /// <summary>
        /// 未签收单位Id1
        /// </summary>
        private object unSignedIdUnit1;
        public object UnSignedIdUnit1
        {
            get { return this.unSignedIdUnit1; }
            set { this.ToChanged("unSignedIdUnit1", this.unSignedIdUnit1, value); this.unSignedIdUnit1 = value; }
        }
        /// <summary>
        /// 未签收单位数量1
        /// </summary>
        private decimal? unSignedQuantity1;
        public decimal? UnSignedQuantity1
        {
            get { return this.unSignedQuantity1; }
            set { this.ToChanged("unSignedQuantity1", this.unSignedQuantity1, value); this.unSignedQuantity1 = value; }
        }

        /// <summary>
        /// 未签收单位Id2
        /// </summary>
        private object unSignedIdUnit2;
        public object UnSignedIdUnit2
        {
            get { return this.unSignedIdUnit2; }
            set { this.ToChanged("unSignedIdUnit2", this.unSignedIdUnit2, value); this.unSignedIdUnit2 = value; }
        }
        /// <summary>
        /// 未签收单位数量2
        /// </summary>
        private decimal? unSignedQuantity2;
        /// <summary>
        /// Nullable like the other quantities, so null and 0 stay distinct.
        /// </summary>
        public decimal? UnSignedQuantity2
        {
            get { return this.unSignedQuantity2; }
            set { this.ToChanged("unSignedQuantity2", this.unSignedQuantity2, value); this.unSignedQuantity2 = value; }
        }




        /// <summary>
        /// 签收状态原因Name(用于显示)
        /// </summary>
        private string signedResasonEnumName;
        /// <summary>
        /// Name string for display, set independently of SignedResasonEnum.
        /// </summary>
        public string SignedResasonEnumName
        {
            get { return this.signedResasonEnumName; }
            set { this.ToChanged("signedResasonEnumName", this.signedResasonEnumName, value); this.signedResasonEnumName = value; }
        }
        /// <summary>
        /// 签收状态原因Enum(用于查询)
        /// </summary>
        private EnumItem signedResasonEnum;
        /// <summary>
        /// EnumItem form of the signing reason, held in a separate field from SignedResason above.
        /// </summary>
        public EnumItem SignedResasonEnum
        {
            get { return this.signedResasonEnum; }
            set { this.ToChanged("signedResasonEnum", this.signedResasonEnum, value); this.signedResasonEnum = value; }
        }
    }

}
