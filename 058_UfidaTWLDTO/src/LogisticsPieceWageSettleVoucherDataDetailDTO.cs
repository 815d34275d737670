/*
 * Represents one imported data row for logistics piece-wage settlement. Each row records where it
 * came from (source voucher ids, codes, timestamps, dates and business type) and who and what it
 * concerns (customer, district, person, department, inventory, unit). It also holds the figures
 * behind the wage: piece quantity, labour price, amount and signed quantities. Related records are
 * held both as DTO objects and as separate Id fields, and a row can point back to its settlement
 * line through PieceWageSettleDetail. Clone deep-copies the DTO references and copies the
 * remaining fields and the dynamic properties.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.WL.DTO
{
    [Serializable]
    public class LogisticsPieceWageSettleVoucherDataDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// idPieceWageSettleDTO and idPieceWageSettleDetailDTO are plain Object keys kept apart
        /// from the pieceWageSettleDetail reference, and nothing in this type keeps them consistent
        /// with it.
        /// </summary>
        private object idPieceWageSettleDTO;
        private LogisticsPieceWageSettleVoucherDetailDTO pieceWageSettleDetail;
        private object idPieceWageSettleDetailDTO;
        /// <summary>
        /// EnumItem fields are reference values, and Clone shares them between the source and the
        /// copy instead of duplicating them.
        /// </summary>
        private EnumItem dataFrom;
        private EnumItem businessType;
        private EnumItem pieceWorkRoleType;
        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue, not null.
        /// </summary>
        private DateTime pieceWageDate;
        private object idSourceVoucherType;
        private VoucherTypeDTO sourceVoucherType;
        private object idTMS;
        private object sourceVoucherId;
        private string sourceVoucherCode;
        private object sourceVoucherDetailId;
        /// <summary>
        /// Timestamps of the source voucher and its line are held as strings, and this type neither
        /// parses nor compares them.
        /// </summary>
        private string sourceVoucherTs;
        private string sourceVoucherDetailTs;
        /// <summary>
        /// sourceVoucherBusinessType is the only DTO-typed field that Clone copies by reference
        /// instead of cloning.
        /// </summary>
        private object idSourceVoucherBusinessType;
        private BusiTypeDTO sourceVoucherBusinessType;
        private DateTime sourceVoucherDate;
        private string saleOrderVoucherCode;
        private string saleDeliveryVoucherCode;
        private PartnerDTO customer;
        private object idCustomer;
        private DistrictDTO district;
        private object idDistrict;
        private EnumItem receiveMode;
        private string customerLabourPriceType;
        private PersonDTO person;
        private object idPerson;
        private EnumItem truckSource;
        private DepartmentDTO department;
        private object idDepartment;
        private InventoryDTO inventory;
        private object idInventory;
        private UnitDTO unit;
        private object idUnit;
        private string specification;
        /// <summary>
        /// The decimal? fields stay null until set, so null means no value rather than zero.
        /// </summary>
        private decimal? pieceQuantity;
        private decimal? labourPrice;
        private decimal? amount;
        private EnumItem logisticsStatus;
        private EnumItem signedResason;
        private decimal? signedQuantity;
        private decimal? abnormalSignedQuantity;
        private EnumItem pieceQuantityType;
        /// <summary>
        /// countWeight is a string, not a number or an enum, and is stored exactly as given.
        /// </summary>
        private string countWeight;
        private string memo;
        private EnumItem typeOfLabourPriceSource;
        private string priceschemeidentificationCode;
        private string wagesSettleVoucherCode;
        /// <summary>
        /// wagesSettleVoucherId and wagesSettleVoucherCode link the row to a settlement voucher by
        /// key only; this type has no DTO reference to that voucher.
        /// </summary>
        private object wagesSettleVoucherId;

        public LogisticsPieceWageSettleVoucherDataDetailDTO() : base()
        {
            // Runs for every instance, including the copy that Clone creates, so clones have
            // RecordDynamicNullValue set to true before any values are filled in.
            this.RecordDynamicNullValue = true;
        }

        public object IdPieceWageSettleDTO
        {
            get { return this.idPieceWageSettleDTO; }
            set
            {
                // ToChanged gets the old value before the field is overwritten. Every setter in
                // this type keeps this order, and reversing it would pass the new value in both
                // positions.
                this.ToChanged("idPieceWageSettleDTO", this.idPieceWageSettleDTO, value);
                this.idPieceWageSettleDTO = value;
            }
        }

        public LogisticsPieceWageSettleVoucherDetailDTO PieceWageSettleDetail
        {
            get { return this.pieceWageSettleDetail; }
            set
            {
                // Setting this reference does not update IdPieceWageSettleDetailDTO, so callers
                // set both to keep them in step.
                this.ToChanged("pieceWageSettleDetail", this.pieceWageSettleDetail, value);
                this.pieceWageSettleDetail = value;
            }
        }

        public object IdPieceWageSettleDetailDTO
        {
            get { return this.idPieceWageSettleDetailDTO; }
            set
            {
                this.ToChanged("idPieceWageSettleDetailDTO", this.idPieceWageSettleDetailDTO, value);
                this.idPieceWageSettleDetailDTO = value;
            }
        }

        public EnumItem DataFrom
        {
            get { return this.dataFrom; }
            set
            {
                this.ToChanged("dataFrom", this.dataFrom, value);
                this.dataFrom = value;
            }
        }

        public EnumItem BusinessType
        {
            get { return this.businessType; }
            set
            {
                this.ToChanged("businessType", this.businessType, value);
                this.businessType = value;
            }
        }

        public EnumItem PieceWorkRoleType
        {
            get { return this.pieceWorkRoleType; }
            set
            {
                this.ToChanged("pieceWorkRoleType", this.pieceWorkRoleType, value);
                this.pieceWorkRoleType = value;
            }
        }

        public DateTime PieceWageDate
        {
            get { return this.pieceWageDate; }
            set
            {
                this.ToChanged("pieceWageDate", this.pieceWageDate, value);
                this.pieceWageDate = value;
            }
        }

        public object IdSourceVoucherType
        {
            get { return this.idSourceVoucherType; }
            set
            {
                this.ToChanged("idSourceVoucherType", this.idSourceVoucherType, value);
                this.idSourceVoucherType = value;
            }
        }

        public VoucherTypeDTO SourceVoucherType
        {
            get { return this.sourceVoucherType; }
            set
            {
                // Like the other DTO references, this is independent of its Id field,
                // IdSourceVoucherType.
                this.ToChanged("sourceVoucherType", this.sourceVoucherType, value);
                this.sourceVoucherType = value;
            }
        }

        public object IdTMS
        {
            get { return this.idTMS; }
            set
            {
                this.ToChanged("idTMS", this.idTMS, value);
                this.idTMS = value;
            }
        }

        public object SourceVoucherId
        {
            get { return this.sourceVoucherId; }
            set
            {
                this.ToChanged("sourceVoucherId", this.sourceVoucherId, value);
                this.sourceVoucherId = value;
            }
        }

        public string SourceVoucherCode
        {
            get { return this.sourceVoucherCode; }
            set
            {
                this.ToChanged("sourceVoucherCode", this.sourceVoucherCode, value);
                this.sourceVoucherCode = value;
            }
        }

        public object SourceVoucherDetailId
        {
            get { return this.sourceVoucherDetailId; }
            set
            {
                this.ToChanged("sourceVoucherDetailId", this.sourceVoucherDetailId, value);
                this.sourceVoucherDetailId = value;
            }
        }

        public string SourceVoucherTs
        {
            get { return this.sourceVoucherTs; }
            set
            {
                this.ToChanged("sourceVoucherTs", this.sourceVoucherTs, value);
                this.sourceVoucherTs = value;
            }
        }

        public string SourceVoucherDetailTs
        {
            get { return this.sourceVoucherDetailTs; }
            set
            {
                this.ToChanged("sourceVoucherDetailTs", this.sourceVoucherDetailTs, value);
                this.sourceVoucherDetailTs = value;
            }
        }

        public object IdSourceVoucherBusinessType
        {
            get { return this.idSourceVoucherBusinessType; }
            set
            {
                this.ToChanged("idSourceVoucherBusinessType", this.idSourceVoucherBusinessType, value);
                this.idSourceVoucherBusinessType = value;
            }
        }

        public BusiTypeDTO SourceVoucherBusinessType
        {
            get { return this.sourceVoucherBusinessType; }
            set
            {
                this.ToChanged("sourceVoucherBusinessType", this.sourceVoucherBusinessType, value);
                this.sourceVoucherBusinessType = value;
            }
        }

        public DateTime SourceVoucherDate
        {
            get { return this.sourceVoucherDate; }
            set
            {
                this.ToChanged("sourceVoucherDate", this.sourceVoucherDate, value);
                this.sourceVoucherDate = value;
            }
        }

        /// <summary>
        ///<para>销售订单号</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string SaleOrderVoucherCode
        {
            get { return this.saleOrderVoucherCode; }
            set
            {
                this.ToChanged("saleOrderVoucherCode", this.saleOrderVoucherCode, value);
                this.saleOrderVoucherCode = value;
            }
        }

        /// <summary>
        ///<para>销售出库单号</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string SaleDeliveryVoucherCode
        {
            get { return this.saleDeliveryVoucherCode; }
            set
            {
                this.ToChanged("saleDeliveryVoucherCode", this.saleDeliveryVoucherCode, value);
                this.saleDeliveryVoucherCode = value;
            }
        }

        /// <summary>
        ///<para>往来单位</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public PartnerDTO Customer
        {
            get { return this.customer; }
            set
            {
                // Customer and IdCustomer are separate. Clone always copies IdCustomer but clones
                // Customer only when it is not null.
                this.ToChanged("customer", this.customer, value);
                this.customer = value;
            }
        }

        public object IdCustomer
        {
            get { return this.idCustomer; }
            set
            {
                this.ToChanged("idCustomer", this.idCustomer, value);
                this.idCustomer = value;
            }
        }
        /// <summary>
        ///<para>Domain Name: 行政区域</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public DistrictDTO District
        {
            get { return this.district; }
            set
            {
                this.ToChanged("district", this.district, value);
                this.district = value;
            }
        }

        public object IdDistrict
        {
            get { return this.idDistrict; }
            set
            {
                this.ToChanged("idDistrict", this.idDistrict, value);
                this.idDistrict = value;
            }
        }

        public EnumItem ReceiveMode
        {
            get { return this.receiveMode; }
            set
            {
                this.ToChanged("receiveMode", this.receiveMode, value);
                this.receiveMode = value;
            }
        }

        /// <summary>
        ///<para>单价类型</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string CustomerLabourPriceType
        {
            get { return this.customerLabourPriceType; }
            set
            {
                this.ToChanged("customerLabourPriceType", this.customerLabourPriceType, value);
                this.customerLabourPriceType = value;
            }
        }

        /// <summary>
        ///<para>Domain Name: 职员</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public PersonDTO Person
        {
            get { return this.person; }
            set
            {
                this.ToChanged("person", this.person, value);
                this.person = value;
            }
        }

        public object IdPerson
        {
            get { return this.idPerson; }
            set
            {
                this.ToChanged("idPerson", this.idPerson, value);
                this.idPerson = value;
            }
        }

        public EnumItem TruckSource
        {
            get { return this.truckSource; }
            set
            {
                this.ToChanged("truckSource", this.truckSource, value);
                this.truckSource = value;
            }
        }

        /// <summary>
        ///<para>Domain Name: 部门</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public DepartmentDTO Department
        {
            get { return this.department; }
            set
            {
                this.ToChanged("department", this.department, value);
                this.department = value;
            }
        }


        public object IdDepartment
        {
            get { return this.idDepartment; }
            set
            {
                this.ToChanged("idDepartment", this.idDepartment, value);
                this.idDepartment = value;
            }
        }

        /// <summary>
        ///<para>存货</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public InventoryDTO Inventory
        {
            get { return this.inventory; }
            set
            {
                this.ToChanged("inventory", this.inventory, value);
                this.inventory = value;
            }
        }

        public object IdInventory
        {
            get { return this.idInventory; }
            set
            {
                this.ToChanged("idInventory", this.idInventory, value);
                this.idInventory = value;
            }
        }

        /// <summary>
        ///<para>Domain Name: 计量单位</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public UnitDTO Unit
        {
            get { return this.unit; }
            set
            {
                this.ToChanged("unit", this.unit, value);
                this.unit = value;
            }
        }
        
        public object IdUnit
        {
            get { return this.idUnit; }
            set
            {
                this.ToChanged("idUnit", this.idUnit, value);
                this.idUnit = value;
            }
        }

        /// <summary>
        ///<para>规格型号</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string Specification
        {
            get { return this.specification; }
            set
            {
                this.ToChanged("specification", this.specification, value);
                this.specification = value;
            }
        }

        /// <summary>
        ///<para>计件数量</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public decimal? PieceQuantity
        {
            get { return this.pieceQuantity; }
            set
            {
                // Any value is stored unchanged, including null, zero or a negative number.
                this.ToChanged("pieceQuantity", this.pieceQuantity, value);
                this.pieceQuantity = value;
            }
        }

        /// <summary>
        ///<para>计件单价</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public decimal? LabourPrice
        {
            get { return this.labourPrice; }
            set
            {
                this.ToChanged("labourPrice", this.labourPrice, value);
                this.labourPrice = value;
            }
        }

        /// <summary>
        ///<para>金额</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public decimal? Amount
        {
            get { return this.amount; }
            set
            {
                // Amount is set on its own and is not derived from PieceQuantity and LabourPrice
                // here. For example, 10 pieces at 2.5 leave Amount unchanged until a caller sets
                // 25.
                this.ToChanged("amount", this.amount, value);
                this.amount = value;
            }
        }

        /// <summary>
        ///<para>物流状态</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public EnumItem LogisticsStatus
        {
            get { return this.logisticsStatus; }
            set
            {
                this.ToChanged("logisticsStatus", this.logisticsStatus, value);
                this.logisticsStatus = value;
            }
        }

        /// <summary>
        ///<para>签收异常原因</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public EnumItem SignedResason
        {
            get { return this.signedResason; }
            set
            {
                this.ToChanged("signedResason", this.signedResason, value);
                this.signedResason = value;
            }
        }

        /// <summary>
        ///<para>签收数量</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public decimal? SignedQuantity
        {
            get { return this.signedQuantity; }
            set
            {
                // SignedQuantity and AbnormalSignedQuantity are stored independently, and nothing
                // here relates them to each other or to PieceQuantity.
                this.ToChanged("signedQuantity", this.signedQuantity, value);
                this.signedQuantity = value;
            }
        }

        /// <summary>
        ///<para>异常签收数量</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public decimal? AbnormalSignedQuantity
        {
            get { return this.abnormalSignedQuantity; }
            set
            {
                this.ToChanged("abnormalSignedQuantity", this.abnormalSignedQuantity, value);
                this.abnormalSignedQuantity = value;
            }
        }

        /// <summary>
        ///<para>计件数量类型</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public EnumItem PieceQuantityType
        {
            get { return this.pieceQuantityType; }
            set
            {
                this.ToChanged("pieceQuantityType", this.pieceQuantityType, value);
                this.pieceQuantityType = value;
            }
        }

        /// <summary>
        ///<para>计量方式</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string CountWeight
        {
            get { return this.countWeight; }
            set
            {
                this.ToChanged("countWeight", this.countWeight, value);
                this.countWeight = value;
            }
        }

        /// <summary>
        ///<para>备注</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string Memo
        {
            get { return this.memo; }
            set
            {
                this.ToChanged("memo", this.memo, value);
                this.memo = value;
            }
        }

        /// <summary>
        ///<para>计件单价取价规则</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public EnumItem TypeOfLabourPriceSource
        {
            get { return this.typeOfLabourPriceSource; }
            set
            {
                this.ToChanged("typeOfLabourPriceSource", this.typeOfLabourPriceSource, value);
                this.typeOfLabourPriceSource = value;
            }
        }

        /// <summary>
        ///<para>PieceWagePriceSchemeIdentificationCode</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string PriceSchemeIdentificationCode
        {
            get { return this.priceschemeidentificationCode; }
            set
            {
                // The key passed to ToChanged is the lower-case field name, not the property name.
                this.ToChanged("priceschemeidentificationCode", this.priceschemeidentificationCode, value);
                this.priceschemeidentificationCode = value;
            }
        }

        /// <summary>
        ///<para>计件结算单编码</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public string WagesSettleVoucherCode
        {
            get { return wagesSettleVoucherCode; }
            set
            {
                this.ToChanged("wagesSettleVoucherCode", this.wagesSettleVoucherCode, value);
                this.wagesSettleVoucherCode = value;
            }
        }
        /// <summary>
        ///<para>计件结算单标识</para>
        /// </summary>
        /// <value>
        /// The Property Value
        /// </value>
        public object WagesSettleVoucherId
        {
            get { return wagesSettleVoucherId; }
            set
            {
                this.ToChanged("wagesSettleVoucherId", this.wagesSettleVoucherId, value);
                this.wagesSettleVoucherId = value;
            }
        }
        public override object Clone()
        {
            // new runs the constructor above, so the copy gets RecordDynamicNullValue before
            // anything else is set.
            LogisticsPieceWageSettleVoucherDataDetailDTO result = new LogisticsPieceWageSettleVoucherDataDetailDTO();
            // RecordChange is switched off before the ID, Code and Ts property setters run, and it
            // is set back to the source's value only at the end.
            result.RecordChange = false;
            // ID, Code and Ts are base properties, read through base and written through the
            // result's setters.
            result.ID = base.ID;
            result.Code = base.Code;
            result.Ts = base.Ts;
            // From here on, the fields of this type are written directly to the private fields, so
            // ToChanged is not called for any of them.
            result.idPieceWageSettleDTO = this.idPieceWageSettleDTO; 
            result.idPieceWageSettleDetailDTO = this.idPieceWageSettleDetailDTO; 
            // EnumItem, string, Object id and nullable decimal fields are copied by assignment, so
            // reference values such as EnumItem end up shared by both objects.
            result.dataFrom = this.dataFrom; 
            result.businessType = this.businessType; 
            result.pieceWorkRoleType = this.pieceWorkRoleType; 
            result.pieceWageDate = this.pieceWageDate; 
            result.sourceVoucherCode = this.sourceVoucherCode; 
            result.idSourceVoucherBusinessType = this.idSourceVoucherBusinessType;
            // sourceVoucherBusinessType is assigned, not cloned, so the source and the copy point
            // to the same BusiTypeDTO.
            result.sourceVoucherBusinessType = this.sourceVoucherBusinessType; 
            result.sourceVoucherDate = this.sourceVoucherDate; 
            result.saleOrderVoucherCode = this.saleOrderVoucherCode; 
            result.saleDeliveryVoucherCode = this.saleDeliveryVoucherCode; 
            result.idTMS = this.idTMS; 
            result.idPerson = this.idPerson; 
            result.idCustomer = this.idCustomer; 
            result.idDepartment = this.idDepartment; 
            result.idSourceVoucherType = this.idSourceVoucherType; 
            result.sourceVoucherId = this.sourceVoucherId; 
            result.sourceVoucherDetailId = this.sourceVoucherDetailId; 
            result.sourceVoucherTs = this.sourceVoucherTs; 
            result.sourceVoucherDetailTs = this.sourceVoucherDetailTs; 
            result.idInventory = this.idInventory; 
            result.idUnit = this.idUnit; 
            result.specification = this.specification; 
            result.idDistrict = this.idDistrict; 
            result.receiveMode = this.receiveMode; 
            result.customerLabourPriceType = this.customerLabourPriceType; 
            result.truckSource = this.truckSource; 
            // decimal? and DateTime are value types copied by value, so changing a quantity or
            // date on one object later does not affect the other.
            result.pieceQuantity = this.pieceQuantity; 
            result.wagesSettleVoucherId = this.wagesSettleVoucherId; 
            result.wagesSettleVoucherCode = this.wagesSettleVoucherCode; 
            result.labourPrice = this.labourPrice; 
            result.amount = this.amount; 
            result.memo = this.memo; 
            result.typeOfLabourPriceSource = this.typeOfLabourPriceSource;
            result.priceschemeidentificationCode = this.priceschemeidentificationCode;
            result.logisticsStatus = this.logisticsStatus;
            result.signedResason = this.signedResason;
            result.signedQuantity = this.signedQuantity;
            result.abnormalSignedQuantity = this.abnormalSignedQuantity;
            result.pieceQuantityType = this.pieceQuantityType;
            result.countWeight = this.countWeight;
            // Each of the eight DTO references below is cloned only when it is set. A null stays
            // null in the copy, while its Id field, already copied above, may still hold a key.
            if (this.pieceWageSettleDetail != null)
            {
                // The call is virtual, so the detail line's own override runs and clones every row
                // in its DataDetails. If that line's DataDetails contains this row, the two Clone
                // methods keep calling each other, so the copy ends only when these references
                // form no cycle.
                result.pieceWageSettleDetail = (LogisticsPieceWageSettleVoucherDetailDTO)((Ufida.T.EAP.Domains.DTO)this.pieceWageSettleDetail).Clone();
            }
            if (this.customer != null)
            {
                // Each clone is cast back to its DTO type, and an object of another type would
                // make the explicit cast throw InvalidCastException.
                result.customer = (PartnerDTO)((Ufida.T.EAP.Domains.DTO)this.customer).Clone();
            }
            if (this.district != null)
            {
                result.district = (DistrictDTO)((Ufida.T.EAP.Domains.DTO)this.district).Clone();
            }
            if (this.person != null)
            {
                result.person = (PersonDTO)((Ufida.T.EAP.Domains.DTO)this.person).Clone();
            }
            if (this.department != null)
            {
                result.department = (DepartmentDTO)((Ufida.T.EAP.Domains.DTO)this.department).Clone();
            }
            if (this.sourceVoucherType != null)
            {
                result.sourceVoucherType = (VoucherTypeDTO)((Ufida.T.EAP.Domains.DTO)this.sourceVoucherType).Clone();
            }
            if (this.inventory != null)
            {
                result.inventory = (InventoryDTO)((Ufida.T.EAP.Domains.DTO)this.inventory).Clone();
            }
            if (this.unit != null)
            {
                result.unit = (UnitDTO)((Ufida.T.EAP.Domains.DTO)this.unit).Clone();
            }
            // ChangedProperty is taken from the source, not built from the assignments above, so
            // the copy receives the source's entries.
            result.ChangedProperty.AddRange(base.ChangedProperty);
            // Keys are added in one block and values one at a time in the same order, so each
            // value's position still matches its key's position.
            result.DynamicPropertyKeys.AddRange(base.DynamicPropertyKeys);
            foreach (Object value in base.DynamicPropertyValues)
            {
                // An ICloneable value is cloned: an array gets a shallow copy, and a string
                // returns itself. Other values, such as a boxed decimal or a List<T>, are added as
                // the same object and shared with the source.
                if (value is ICloneable)
                {
                    result.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    result.DynamicPropertyValues.Add(value);
                }
            }
            // Restored last, after all copying, to the source's setting.
            result.RecordChange = base.RecordChange;
            return result;
        }
    }
}
