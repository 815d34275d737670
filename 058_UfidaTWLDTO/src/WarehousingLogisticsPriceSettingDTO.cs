/*
 * Describes one piece-rate price setting for warehousing and logistics work. The base
 * PriceSettingDTO carries fields such as LabourPrice, BeginDate and EndDate, and this type adds
 * the dimensions the price applies to. Each dimension that refers to another record is held twice,
 * as a DTO and as a separate Object Id field, and setting one never updates the other. Every
 * setter passes the old and new values to ToChanged before storing. Clone carries over the base
 * fields, enum values, Id fields and dynamic properties, but not the DTO references.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;

namespace Ufida.T.WL.DTO
{
    [Serializable]
    public class WarehousingLogisticsPriceSettingDTO : PriceSettingDTO
    {
        /// <summary>
        /// The EnumItem dimensions (this one, truckSource and receiveMode) are copied by reference
        /// in Clone, so a clone and its source hold the same EnumItem objects.
        /// </summary>
        private Ufida.T.EAP.Domains.EnumItem pieceWorkRoleType;
        /// <summary>
        /// Each DTO field below is paired with an Object Id field. The two are set independently,
        /// and Clone copies only the Id.
        /// </summary>
        private Ufida.T.AA.DTO.InventoryClassDTO inventoryClass;
        private Object idInventoryClass;
        private Ufida.T.AA.DTO.InventoryDTO inventory;
        private Object idInventory;
        private Ufida.T.AA.DTO.UnitDTO unit;
        private Object idUnit;
        private Ufida.T.AA.DTO.DepartmentDTO department;
        private Object idDepartment;
        private Ufida.T.AA.DTO.PersonDTO person;
        private Object idPerson;
        private Ufida.T.EAP.Domains.EnumItem truckSource;
        private Ufida.T.AA.DTO.PartnerClassDTO customerClass;
        private Object idCustomerClass;
        private Ufida.T.AA.DTO.PartnerDTO customer;
        private Object idCustomer;
        private Ufida.T.AA.DTO.DistrictDTO customerDistrict;
        private Object idCustomerDistrict;
        private Ufida.T.EAP.Domains.EnumItem receiveMode;
        /// <summary>
        /// A plain string with no parsing or validation in this type, copied as-is by Clone.
        /// </summary>
        private string customerPricePresetDimension;


        public Ufida.T.EAP.Domains.EnumItem PieceWorkRoleType
        {
            get
            {
                return this.pieceWorkRoleType;
            }
            set
            {
                // ToChanged receives the old value before the assignment; reversing the two lines
                // would pass the new value in both positions.
                this.ToChanged("pieceWorkRoleType", this.pieceWorkRoleType, value);
                this.pieceWorkRoleType = value;
            }
        }


        public Ufida.T.AA.DTO.InventoryClassDTO InventoryClass
        {
            get
            {
                return this.inventoryClass;
            }
            set
            {
                this.ToChanged("inventoryClass", this.inventoryClass, value);
                this.inventoryClass = value;
            }
        }


        public Object IdInventoryClass
        {
            get
            {
                return this.idInventoryClass;
            }
            set
            {
                // Can be set without InventoryClass, and the clone keeps it even though
                // InventoryClass is not copied.
                this.ToChanged("idInventoryClass", this.idInventoryClass, value);
                this.idInventoryClass = value;
            }
        }


        public Ufida.T.AA.DTO.InventoryDTO Inventory
        {
            get
            {
                return this.inventory;
            }
            set
            {
                this.ToChanged("inventory", this.inventory, value);
                this.inventory = value;
            }
        }


        public Object IdInventory
        {
            get
            {
                return this.idInventory;
            }
            set
            {
                this.ToChanged("idInventory", this.idInventory, value);
                this.idInventory = value;
            }
        }


        public Ufida.T.AA.DTO.UnitDTO Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.ToChanged("unit", this.unit, value);
                this.unit = value;
            }
        }


        public Object IdUnit
        {
            get
            {
                return this.idUnit;
            }
            set
            {
                this.ToChanged("idUnit", this.idUnit, value);
                this.idUnit = value;
            }
        }


        public Ufida.T.AA.DTO.DepartmentDTO Department
        {
            get
            {
                return this.department;
            }
            set
            {
                this.ToChanged("department", this.department, value);
                this.department = value;
            }
        }


        public Object IdDepartment
        {
            get
            {
                return this.idDepartment;
            }
            set
            {
                this.ToChanged("idDepartment", this.idDepartment, value);
                this.idDepartment = value;
            }
        }


        public Ufida.T.AA.DTO.PersonDTO Person
        {
            get
            {
                return this.person;
            }
            set
            {
                this.ToChanged("person", this.person, value);
                this.person = value;
            }
        }


        public Object IdPerson
        {
            get
            {
                return this.idPerson;
            }
            set
            {
                this.ToChanged("idPerson", this.idPerson, value);
                this.idPerson = value;
            }
        }


        public Ufida.T.EAP.Domains.EnumItem TruckSource
        {
            get
            {
                return this.truckSource;
            }
            set
            {
                this.ToChanged("truckSource", this.truckSource, value);
                this.truckSource = value;
            }
        }


        public Ufida.T.AA.DTO.PartnerClassDTO CustomerClass
        {
            get
            {
                return this.customerClass;
            }
            set
            {
                this.ToChanged("customerClass", this.customerClass, value);
                this.customerClass = value;
            }
        }


        public Object IdCustomerClass
        {
            get
            {
                return this.idCustomerClass;
            }
            set
            {
                this.ToChanged("idCustomerClass", this.idCustomerClass, value);
                this.idCustomerClass = value;
            }
        }


        public Ufida.T.AA.DTO.PartnerDTO Customer
        {
            get
            {
                return this.customer;
            }
            set
            {
                this.ToChanged("customer", this.customer, value);
                this.customer = value;
            }
        }


        public Object IdCustomer
        {
            get
            {
                return this.idCustomer;
            }
            set
            {
                this.ToChanged("idCustomer", this.idCustomer, value);
                this.idCustomer = value;
            }
        }


        public Ufida.T.AA.DTO.DistrictDTO CustomerDistrict
        {
            get
            {
                return this.customerDistrict;
            }
            set
            {
                this.ToChanged("customerDistrict", this.customerDistrict, value);
                this.customerDistrict = value;
            }
        }


        public Object IdCustomerDistrict
        {
            get
            {
                return this.idCustomerDistrict;
            }
            set
            {
                this.ToChanged("idCustomerDistrict", this.idCustomerDistrict, value);
                this.idCustomerDistrict = value;
            }
        }


        public Ufida.T.EAP.Domains.EnumItem ReceiveMode
        {
            get
            {
                return this.receiveMode;
            }
            set
            {
                this.ToChanged("receiveMode", this.receiveMode, value);
                this.receiveMode = value;
            }
        }


        public string CustomerPricePresetDimension
        {
            get
            {
                return this.customerPricePresetDimension;
            }
            set
            {
                this.ToChanged("customerPricePresetDimension", this.customerPricePresetDimension, value);
                this.customerPricePresetDimension = value;
            }
        }


        public override object Clone()
        {
            WarehousingLogisticsPriceSettingDTO obj = new WarehousingLogisticsPriceSettingDTO();
            // Change tracking is off while the copy is filled, and it is set back to the source's
            // setting after everything is copied.
            obj.RecordChange = false;
            // Base fields are read from this object through base and written into obj through its
            // public setters.
            obj.ID = base.ID;
            obj.Name = base.Name;
            obj.Code = base.Code;
            obj.Ts = base.Ts;
            obj.Updated = base.Updated;
            obj.UpdatedBy = base.UpdatedBy;
            obj.CreatedTime = base.CreatedTime;
            obj.IdentifyCode = base.IdentifyCode;
            obj.BeginDate = base.BeginDate;
            obj.EndDate = base.EndDate;
            obj.LabourPrice = base.LabourPrice;
            obj.Memo = base.Memo;
            obj.Disabled = base.Disabled;
            obj.Maker = base.Maker;
            obj.MakerId = base.MakerId;
            obj.MadeDate = base.MadeDate;
            obj.VoucherState = base.VoucherState;
            obj.AuditedDate = base.AuditedDate;
            obj.Auditor = base.Auditor;
            obj.AuditorId = base.AuditorId;
            obj.LatestModifiedDate = base.LatestModifiedDate;
            obj.IdBOM = base.IdBOM;
            obj.IsGetLabourPrice = base.IsGetLabourPrice;
            obj.TypeOfLabourPriceSource = base.TypeOfLabourPriceSource;
            obj.Stop = base.Stop;
            obj.ErrInfo = base.ErrInfo;
            // The fields of this type are written straight to obj's private fields, so their
            // setters and ToChanged are bypassed.
            obj.pieceWorkRoleType = this.pieceWorkRoleType;
            // Only the Id is copied. inventoryClass, inventory, unit, department, person,
            // customerClass, customer and customerDistrict are never assigned here and stay null
            // in the clone, so code that uses a clone should read the Id fields.
            obj.idInventoryClass = this.idInventoryClass;
            obj.idInventory = this.idInventory;
            obj.idUnit = this.idUnit;
            obj.idDepartment = this.idDepartment;
            obj.idPerson = this.idPerson;
            obj.truckSource = this.truckSource;
            obj.idCustomerClass = this.idCustomerClass;
            obj.idCustomer = this.idCustomer;
            obj.idCustomerDistrict = this.idCustomerDistrict;
            obj.receiveMode = this.receiveMode;
            obj.customerPricePresetDimension = this.customerPricePresetDimension;

            // ChangedProperty is copied from the source, so the clone's list holds the source's
            // entries rather than entries produced by the assignments above.
            obj.ChangedProperty.AddRange(base.ChangedProperty);
            // Keys are added in one block and values one at a time below in the same order, so the
            // value at each position still pairs with the key at that position.
            obj.DynamicPropertyKeys.AddRange(base.DynamicPropertyKeys);
            foreach (Object value in base.DynamicPropertyValues)
            {
                // ICloneable values are cloned: an array gets a shallow copy, and a string returns
                // itself. Values without ICloneable, such as a boxed decimal or a List<T>, are
                // shared with the source.
                if (value is ICloneable)
                {
                    obj.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    obj.DynamicPropertyValues.Add(value);
                }
            }
            // Restored only after all copying, matching the source's setting.
            obj.RecordChange = base.RecordChange;
            return obj;
        }
    }
}
