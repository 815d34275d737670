/*
 * Carries one record tied to a WagesSettleVoucherDTO: the voucher, a person, a department and a
 * project each as an id and a DTO, a separate PersonN string, forty-two numbered nullable decimal
 * slots, an amount, a salary item id, a flag and a nullable count. The constructor sets the
 * inherited RecordDynamicNullValue to true, and each setter passes the field name, old value and
 * new value to the inherited ToChanged before storing. Clone builds a new instance through that
 * constructor, writes the fields directly, clones the four nested DTOs when present and carries
 * over the change list and dynamic properties.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using System.Collections.Generic;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Runtime serialization needs every field type here to be serializable, including
    /// WagesSettleVoucherDTO, PersonDTO, DepartmentDTO, ProjectDTO and the values held in the
    /// object-typed ids.
    /// </summary>
    [Serializable()]
    public class WagesSettleVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Runs for every new instance, including each one made by Clone, so a clone gets
        /// RecordDynamicNullValue true from here rather than a copy of the source's setting.
        /// </summary>
        public WagesSettleVoucherDetailDTO()
            : base()
        {
            // The base constructor has already run by this point, so this assignment replaces
            // whatever value it gave the inherited property.
            this.RecordDynamicNullValue = true;
        }
        

        /// <summary>
        /// The parent voucher's id and the WagesSettleVoucher DTO below are separate fields, and
        /// neither setter updates the other.
        /// </summary>
        private object idWagesSettleVoucherDTO;
        public object IdWagesSettleVoucherDTO
        {
            get { return this.idWagesSettleVoucherDTO; }
            // ToChanged sees the old field value and the new value before the field changes; if it
            // throws, the field is left as it was. Every setter in the class follows this order.
            set { this.ToChanged("idWagesSettleVoucherDTO", this.idWagesSettleVoucherDTO, value);this.idWagesSettleVoucherDTO = value; }
        }

        private WagesSettleVoucherDTO wagesSettleVoucher;
        public WagesSettleVoucherDTO WagesSettleVoucher
        {
            get { return this.wagesSettleVoucher; }
            set { this.ToChanged("wagesSettleVoucher", this.wagesSettleVoucher, value); this.wagesSettleVoucher = value; }
        }

        private object idPerson;
        public object IdPerson
        {
            get { return this.idPerson; }
            set { this.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        /// <summary>
        /// Person, IdPerson and the PersonN string are three independent fields; setting one leaves
        /// the other two unchanged.
        /// </summary>
        private PersonDTO person;
        public PersonDTO Person
        {
            get { return this.person; }
            set { this.ToChanged("person", this.person, value); this.person = value; }
        }

        private string personN;
        public string PersonN
        {
            get { return this.personN; }
            set { this.ToChanged("personN", this.personN, value); this.personN = value; }
        }

        /// <summary>
        /// The property and its ToChanged key keep the lower-case d in Iddepartment, unlike
        /// IdPerson and IdProject, so any lookup by name has to match this spelling.
        /// </summary>
        private object iddepartment;
        public object Iddepartment
        {
            get { return this.iddepartment; }
            set { this.ToChanged("iddepartment", this.iddepartment, value); this.iddepartment = value; }
        }

        private DepartmentDTO department;
        public DepartmentDTO Department
        {
            get { return this.department; }
            set { this.ToChanged("department", this.department, value); this.department = value; }
        }

        /// <summary>
        /// The project follows the same pattern: the id and the ProjectDTO are stored separately
        /// and not kept in step.
        /// </summary>
        private object idProject;
        public object IdProject
        {
            get { return this.idProject; }
            set { this.ToChanged("idProject", this.idProject, value); this.idProject = value; }
        }

        private ProjectDTO project;
        public ProjectDTO Project
        {
            get { return this.project; }
            set { this.ToChanged("project", this.project, value); this.project = value; }
        }

        /// <summary>
        /// WI_1 to WI_42 are forty-two nullable decimal slots with identical setters. Null stays
        /// distinct from zero and lifted arithmetic spreads it, so WI_1 + WI_2 with WI_2 null gives
        /// null.
        /// </summary>
        private decimal? wI_1;
        public decimal? WI_1
        {
            get { return this.wI_1; }
            set { this.ToChanged("wI_1", this.wI_1, value); this.wI_1 = value; }
        }

        private decimal? wI_2;
        public decimal? WI_2
        {
            get { return this.wI_2; }
            set { this.ToChanged("wI_2", this.wI_2, value); this.wI_2 = value; }
        }

        private decimal? wI_3;
        public decimal? WI_3
        {
            get { return this.wI_3; }
            set { this.ToChanged("wI_3", this.wI_3, value); this.wI_3 = value; }
        }

        private decimal? wI_4;
        public decimal? WI_4
        {
            get { return this.wI_4; }
            set { this.ToChanged("wI_4", this.wI_4, value); this.wI_4 = value; }
        }

        private decimal? wI_5;
        public decimal? WI_5
        {
            get { return this.wI_5; }
            set { this.ToChanged("wI_5", this.wI_5, value); this.wI_5 = value; }
        }

        private decimal? wI_6;
        public decimal? WI_6
        {
            get { return this.wI_6; }
            set { this.ToChanged("wI_6", this.wI_6, value); this.wI_6 = value; }
        }

        private decimal? wI_7;
        public decimal? WI_7
        {
            get { return this.wI_7; }
            set { this.ToChanged("wI_7", this.wI_7, value); this.wI_7 = value; }
        }

        private decimal? wI_8;
        public decimal? WI_8
        {
            get { return this.wI_8; }
            set { this.ToChanged("wI_8", this.wI_8, value); this.wI_8 = value; }
        }

        private decimal? wI_9;
        public decimal? WI_9
        {
            get { return this.wI_9; }
            set { this.ToChanged("wI_9", this.wI_9, value); this.wI_9 = value; }
        }

        private decimal? wI_10;
        public decimal? WI_10
        {
            get { return this.wI_10; }
            set { this.ToChanged("wI_10", this.wI_10, value); this.wI_10 = value; }
        }

        private decimal? wI_11;
        public decimal? WI_11
        {
            get { return this.wI_11; }
            set { this.ToChanged("wI_11", this.wI_11, value); this.wI_11 = value; }
        }

        private decimal? wI_12;
        public decimal? WI_12
        {
            get { return this.wI_12; }
            set { this.ToChanged("wI_12", this.wI_12, value); this.wI_12 = value; }
        }
        
        /// <summary>
        /// Each slot's ToChanged key is its field name with a lower-case w, such as wI_13 here.
        /// </summary>
        private decimal? wI_13;
        public decimal? WI_13
        {
            get { return this.wI_13; }
            set { this.ToChanged("wI_13", this.wI_13, value); this.wI_13 = value; }
        }

        private decimal? wI_14;
        public decimal? WI_14
        {
            get { return this.wI_14; }
            set { this.ToChanged("wI_14", this.wI_14, value); this.wI_14 = value; }
        }

        private decimal? wI_15;
        public decimal? WI_15
        {
            get { return this.wI_15; }
            set { this.ToChanged("wI_15", this.wI_15, value); this.wI_15 = value; }
        }

        private decimal? wI_16;
        public decimal? WI_16
        {
            get { return this.wI_16; }
            set { this.ToChanged("wI_16", this.wI_16, value); this.wI_16 = value; }
        }

        private decimal? wI_17;
        public decimal? WI_17
        {
            get { return this.wI_17; }
            set { this.ToChanged("wI_17", this.wI_17, value); this.wI_17 = value; }
        }

        private decimal? wI_18;
        public decimal? WI_18
        {
            get { return this.wI_18; }
            set { this.ToChanged("wI_18", this.wI_18, value); this.wI_18 = value; }
        }

        private decimal? wI_19;
        public decimal? WI_19
        {
            get { return this.wI_19; }
            set { this.ToChanged("wI_19", this.wI_19, value); this.wI_19 = value; }
        }

        private decimal? wI_20;
        public decimal? WI_20
        {
            get { return this.wI_20; }
            set { this.ToChanged("wI_20", this.wI_20, value); this.wI_20 = value; }
        }

        private decimal? wI_21;
        public decimal? WI_21
        {
            get { return this.wI_21; }
            set { this.ToChanged("wI_21", this.wI_21, value); this.wI_21 = value; }
        }

        private decimal? wI_22;
        public decimal? WI_22
        {
            get { return this.wI_22; }
            set { this.ToChanged("wI_22", this.wI_22, value); this.wI_22 = value; }
        }

        private decimal? wI_23;
        public decimal? WI_23
        {
            get { return this.wI_23; }
            set { this.ToChanged("wI_23", this.wI_23, value); this.wI_23 = value; }
        }

        private decimal? wI_24;
        public decimal? WI_24
        {
            get { return this.wI_24; }
            set { this.ToChanged("wI_24", this.wI_24, value); this.wI_24 = value; }
        }

        private decimal? wI_25;
        public decimal? WI_25
        {
            get { return this.wI_25; }
            set { this.ToChanged("wI_25", this.wI_25, value); this.wI_25 = value; }
        }

        private decimal? wI_26;
        public decimal? WI_26
        {
            get { return this.wI_26; }
            set { this.ToChanged("wI_26", this.wI_26, value); this.wI_26 = value; }
        }

        private decimal? wI_27;
        public decimal? WI_27
        {
            get { return this.wI_27; }
            set { this.ToChanged("wI_27", this.wI_27, value); this.wI_27 = value; }
        }

        private decimal? wI_28;
        public decimal? WI_28
        {
            get { return this.wI_28; }
            set { this.ToChanged("wI_28", this.wI_28, value); this.wI_28 = value; }
        }

        private decimal? wI_29;
        public decimal? WI_29
        {
            get { return this.wI_29; }
            set { this.ToChanged("wI_29", this.wI_29, value); this.wI_29 = value; }
        }

        private decimal? wI_30;
        public decimal? WI_30
        {
            get { return this.wI_30; }
            set { this.ToChanged("wI_30", this.wI_30, value); this.wI_30 = value; }
        }

        private decimal? wI_31;
        public decimal? WI_31
        {
            get { return this.wI_31; }
            set { this.ToChanged("wI_31", this.wI_31, value); this.wI_31 = value; }
        }

        private decimal? wI_32;
        public decimal? WI_32
        {
            get { return this.wI_32; }
            set { this.ToChanged("wI_32", this.wI_32, value); this.wI_32 = value; }
        }

        private decimal? wI_33;
        public decimal? WI_33
        {
            get { return this.wI_33; }
            set { this.ToChanged("wI_33", this.wI_33, value); this.wI_33 = value; }
        }

        private decimal? wI_34;
        public decimal? WI_34
        {
            get { return this.wI_34; }
            set { this.ToChanged("wI_34", this.wI_34, value); this.wI_34 = value; }
        }

        private decimal? wI_35;
        public decimal? WI_35
        {
            get { return this.wI_35; }
            set { this.ToChanged("wI_35", this.wI_35, value); this.wI_35 = value; }
        }

        private decimal? wI_36;
        public decimal? WI_36
        {
            get { return this.wI_36; }
            set { this.ToChanged("wI_36", this.wI_36, value); this.wI_36 = value; }
        }

        private decimal? wI_37;
        public decimal? WI_37
        {
            get { return this.wI_37; }
            set { this.ToChanged("wI_37", this.wI_37, value); this.wI_37 = value; }
        }

        private decimal? wI_38;
        public decimal? WI_38
        {
            get { return this.wI_38; }
            set { this.ToChanged("wI_38", this.wI_38, value); this.wI_38 = value; }
        }

        private decimal? wI_39;
        public decimal? WI_39
        {
            get { return this.wI_39; }
            set { this.ToChanged("wI_39", this.wI_39, value); this.wI_39 = value; }
        }

        private decimal? wI_40;
        public decimal? WI_40
        {
            get { return this.wI_40; }
            set { this.ToChanged("wI_40", this.wI_40, value); this.wI_40 = value; }
        }

        private decimal? wI_41;
        public decimal? WI_41
        {
            get { return this.wI_41; }
            set { this.ToChanged("wI_41", this.wI_41, value); this.wI_41 = value; }
        }

        private decimal? wI_42;
        public decimal? WI_42
        {
            get { return this.wI_42; }
            set { this.ToChanged("wI_42", this.wI_42, value); this.wI_42 = value; }
        }

        /// <summary>
        /// Amount is a nullable decimal held apart from the WI slots; nothing in this class
        /// computes it from them.
        /// </summary>
        private decimal? amount;
        public decimal? Amount
        {
            get { return this.amount; }
            set { this.ToChanged("amount", this.amount, value); this.amount = value; }
        }
        /// <summary>
        /// Unlike the object-typed ids, this id is a non-nullable int, so an unset value reads as 0
        /// and can never be null.
        /// </summary>
        private int idSalaryItem;
        public int IdSalaryItem
        {
            get { return this.idSalaryItem; }
            set { this.ToChanged("idSalaryItem", this.idSalaryItem, value); this.idSalaryItem = value; }
        }

        /// <summary>
        /// A plain bool, false until it is set.
        /// </summary>
        private bool isAllYearTaxThreshold;
        public bool IsAllYearTaxThreshold
        {
            get { return this.isAllYearTaxThreshold; }
            set { this.ToChanged("isAllYearTaxThreshold", this.isAllYearTaxThreshold, value); this.isAllYearTaxThreshold = value; }
        }
        /// <summary>
        /// A nullable int, so null is kept apart from a count of 0.
        /// </summary>
        private int? taxCount;
        public int? TaxCount
        {
            get { return this.taxCount; }
            set { this.ToChanged("taxCount", this.taxCount, value); this.taxCount = value; }
        }

        

        /// <summary>
        /// The return type is object, so callers cast back; the instance always comes from the
        /// parameterless constructor, which gives it RecordDynamicNullValue true.
        /// </summary>
        public override object Clone()
        {
            WagesSettleVoucherDetailDTO dto = new WagesSettleVoucherDetailDTO();

            // RecordChange is false while the copy is filled in and is set to the source's value
            // only at the end, after ChangedProperty has been copied.
            dto.RecordChange = false;

            // ID, Code and Ts go through their inherited public properties; the class's own fields
            // below are written directly, so ToChanged is not called for them.
            dto.ID = this.ID;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.idWagesSettleVoucherDTO = this.idWagesSettleVoucherDTO;

            dto.idPerson = this.idPerson;
            dto.iddepartment = this.iddepartment;
            dto.idProject = this.idProject;

            // The project is cloned only when present, and a null project leaves the clone's field
            // null. The cast throws InvalidCastException if ProjectDTO.Clone returns some other
            // type.
            if (this.project != null)
            { dto.project = (Ufida.T.AA.DTO.ProjectDTO)this.project.Clone(); }

            // idSalaryItem, isAllYearTaxThreshold and taxCount are value types, so the clone gets
            // its own copies of their values.
            dto.personN = this.personN;
            dto.amount = this.amount;
            dto.idSalaryItem = this.idSalaryItem;
            dto.isAllYearTaxThreshold = this.isAllYearTaxThreshold;
            dto.taxCount = this.taxCount;
            // Each WI slot is a decimal? and is copied by value, so null in the source stays null
            // in the clone and 0 stays 0.
            dto.wI_1 = this.wI_1;
            dto.wI_2 = this.wI_2;
            dto.wI_3 = this.wI_3;
            dto.wI_4 = this.wI_4;
            dto.wI_5 = this.wI_5;
            dto.wI_6 = this.wI_6;
            dto.wI_7 = this.wI_7;
            dto.wI_8 = this.wI_8;
            dto.wI_9 = this.wI_9;
            dto.wI_10 = this.wI_10;
            dto.wI_11 = this.wI_11;
            dto.wI_12 = this.wI_12;
            dto.wI_13 = this.wI_13;
            dto.wI_14 = this.wI_14;
            dto.wI_15 = this.wI_15;
            dto.wI_16 = this.wI_16;
            dto.wI_17 = this.wI_17;
            dto.wI_18 = this.wI_18;
            dto.wI_19 = this.wI_19;
            dto.wI_20 = this.wI_20;
            dto.wI_21 = this.wI_21;
            dto.wI_22 = this.wI_22;
            dto.wI_23 = this.wI_23;
            dto.wI_24 = this.wI_24;
            dto.wI_25 = this.wI_25;
            dto.wI_26 = this.wI_26;
            dto.wI_27 = this.wI_27;
            dto.wI_28 = this.wI_28;
            dto.wI_29 = this.wI_29;
            dto.wI_30 = this.wI_30;
            dto.wI_31 = this.wI_31;
            dto.wI_32 = this.wI_32;
            dto.wI_33 = this.wI_33;
            dto.wI_34 = this.wI_34;
            dto.wI_35 = this.wI_35;
            dto.wI_36 = this.wI_36;
            dto.wI_37 = this.wI_37;
            dto.wI_38 = this.wI_38;
            dto.wI_39 = this.wI_39;
            dto.wI_40 = this.wI_40;
            dto.wI_41 = this.wI_41;
            dto.wI_42 = this.wI_42;

            // The clone gets the result of the voucher's own Clone rather than the source's
            // reference; a null voucher stays null.
            if (this.wagesSettleVoucher != null)
            { dto.wagesSettleVoucher = (Ufida.T.WA.DTO.WagesSettleVoucherDTO)this.wagesSettleVoucher.Clone(); }
            // Person and department are cloned the same way, each only when non-null, with the
            // same cast rule as the project.
            if (this.person != null)
            { dto.person = (Ufida.T.AA.DTO.PersonDTO)this.person.Clone(); }
            if (this.department != null)
            { dto.department = (Ufida.T.AA.DTO.DepartmentDTO)this.department.Clone(); }

            // Appending the source's ChangedProperty list lets the clone report the same changed
            // names, even though the direct field writes above never went through ToChanged.
            dto.ChangedProperty.AddRange(this.ChangedProperty);
            // Keys are copied in bulk and values one by one in the same order, so each value stays
            // at the index of its key.
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);

            foreach (object v in this.DynamicPropertyValues)
            {
                // ICloneable values are cloned; others, such as boxed numbers, are added as the
                // same instance. A null value fails the is test and is added as null.
                if (v is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)v).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(v);
                }
            }

            // The clone takes the source's RecordChange only now, so every assignment above ran
            // with the flag false.
            dto.RecordChange = this.RecordChange;

            return dto;
        }
    }
}
