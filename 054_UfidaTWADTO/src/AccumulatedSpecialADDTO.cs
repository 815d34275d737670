/*
 * Carries one person's record for a wages period: a creation time, the person and department each
 * as a DTO and as a separate id value, an identity number string and a fixed set of nullable
 * decimal amounts. Each setter hands the field name, the current value and the new value to the
 * inherited ToChanged before storing the new value. Clone builds a new instance field by field,
 * cloning the person and department DTOs when they are present, and carries over the inherited
 * changed-property list and the dynamic property keys and values.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using System.Collections.Generic;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Runtime serialization of a class marked this way also needs the base class and every field
    /// type held here to be serializable, including PersonDTO, DepartmentDTO, EnumItem and whatever
    /// object sits in the id fields. If any of them is not, serialization throws at run time.
    /// </summary>
    [Serializable()]
    public class AccumulatedSpecialADDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// A non-nullable DateTime, so an instance whose creation time was never set holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime createdTime;
        public DateTime CreatedTime
        {
            get { return this.createdTime; }
            // ToChanged runs before the assignment, so it sees the old value still in the field
            // and the new one in its argument; if it throws, the field keeps its old value. Every
            // setter in this class uses the same order.
            set { this.ToChanged("createdTime", this.createdTime, value); this.createdTime = value; }
        }

        /// <summary>
        /// Held as an EnumItem rather than a C# enum; Clone assigns it straight across without
        /// cloning it.
        /// </summary>
        private EnumItem wagesPeriod;
        public EnumItem WagesPeriod
        {
            get { return this.wagesPeriod; }
            set { this.ToChanged("wagesPeriod", this.wagesPeriod, value); this.wagesPeriod = value; }
        }

        private PersonDTO person;
        /// <summary>
        /// Person and IdPerson are stored separately and neither setter touches the other, so a
        /// caller that changes one has to set the other to match.
        /// </summary>
        public PersonDTO Person
        {
            get { return this.person; }
            set { this.ToChanged("person", this.person, value); this.person = value; }
        }

        /// <summary>
        /// Typed as object, so any value, including null, is accepted without a check; Clone
        /// assigns it straight across.
        /// </summary>
        private object idPerson;
        public object IdPerson
        {
            get { return this.idPerson; }
            set { this.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        private DepartmentDTO department;
        /// <summary>
        /// Like the person pair, Department and IdDepartment are independent fields that the
        /// setters do not keep in step.
        /// </summary>
        public DepartmentDTO Department
        {
            get { return this.department; }
            set { this.ToChanged("department", this.department, value); this.department = value; }
        }

        private object idDepartment;
        public object IdDepartment
        {
            get { return this.idDepartment; }
            set { this.ToChanged("idDepartment", this.idDepartment, value); this.idDepartment = value; }
        }

        /// <summary>
        /// A plain string: the setter makes no format or length check and accepts null.
        /// </summary>
        private string identityNo;
        public string IdentityNo
        {
            get { return this.identityNo; }
            set { this.ToChanged("identityNo", this.identityNo, value); this.identityNo = value; }
        }

        /// <summary>
        /// Each amount is decimal?, so null stays distinct from zero, and C# lifted arithmetic
        /// spreads it: 100m + null gives null, while 100m + 0m gives 100m. Code that sums these
        /// fields has to treat null explicitly.
        /// </summary>
        private decimal? cumChildEducationExpense;
        public decimal? CumChildEducationExpense
        {
            get { return this.cumChildEducationExpense; }
            set { this.ToChanged("cumChildEducationExpense", this.cumChildEducationExpense, value); this.cumChildEducationExpense = value; }
        }

        private decimal? cumContinueEducationExpense;
        public decimal? CumContinueEducationExpense
        {
            get { return this.cumContinueEducationExpense; }
            set { this.ToChanged("cumContinueEducationExpense", this.cumContinueEducationExpense, value); this.cumContinueEducationExpense = value; }
        }

        private decimal? cumHouseLoanInterest;
        public decimal? CumHouseLoanInterest
        {
            get { return this.cumHouseLoanInterest; }
            set { this.ToChanged("cumHouseLoanInterest", this.cumHouseLoanInterest, value); this.cumHouseLoanInterest = value; }
        }

        private decimal? cumHouseRentExpense;
        public decimal? CumHouseRentExpense
        {
            get { return this.cumHouseRentExpense; }
            set { this.ToChanged("cumHouseRentExpense", this.cumHouseRentExpense, value); this.cumHouseRentExpense = value; }
        }

        private decimal? cumElderMaintenanceExpense;
        public decimal? CumElderMaintenanceExpense
        {
            get { return this.cumElderMaintenanceExpense; }
            set { this.ToChanged("cumElderMaintenanceExpense", this.cumElderMaintenanceExpense, value); this.cumElderMaintenanceExpense = value; }
        }

        /// <summary>
        /// As for every property in the class, the key passed to ToChanged is the backing field's
        /// name with the same spelling.
        /// </summary>
        private decimal? cumQYZYNJ;
        public decimal? CumQYZYNJ
        {
            get { return this.cumQYZYNJ; }
            set { this.ToChanged("cumQYZYNJ", this.cumQYZYNJ, value); this.cumQYZYNJ = value; }
        }

        private decimal? cumSYJKBXF;
        public decimal? CumSYJKBXF
        {
            get { return this.cumSYJKBXF; }
            set { this.ToChanged("cumSYJKBXF", this.cumSYJKBXF, value); this.cumSYJKBXF = value; }
        }

        private decimal? cumSYYLBXF;
        public decimal? CumSYYLBXF
        {
            get { return this.cumSYYLBXF; }
            set { this.ToChanged("cumSYYLBXF", this.cumSYYLBXF, value); this.cumSYYLBXF = value; }
        }

        private decimal? cumQT;
        public decimal? CumQT
        {
            get { return this.cumQT; }
            set { this.ToChanged("cumQT", this.cumQT, value); this.cumQT = value; }
        }

        /// <summary>
        /// Five numbered slots, 1 to 5, each an independent nullable decimal with no link between
        /// them.
        /// </summary>
        private decimal? cumOtherLegalDeduction1;
        public decimal? CumOtherLegalDeduction1
        {
            get { return this.cumOtherLegalDeduction1; }
            set { this.ToChanged("cumOtherLegalDeduction1", this.cumOtherLegalDeduction1, value); this.cumOtherLegalDeduction1 = value; }
        }

        private decimal? cumOtherLegalDeduction2;
        public decimal? CumOtherLegalDeduction2
        {
            get { return this.cumOtherLegalDeduction2; }
            set { this.ToChanged("cumOtherLegalDeduction2", this.cumOtherLegalDeduction2, value); this.cumOtherLegalDeduction2 = value; }
        }

        private decimal? cumOtherLegalDeduction3;
        public decimal? CumOtherLegalDeduction3
        {
            get { return this.cumOtherLegalDeduction3; }
            set { this.ToChanged("cumOtherLegalDeduction3", this.cumOtherLegalDeduction3, value); this.cumOtherLegalDeduction3 = value; }
        }

        private decimal? cumOtherLegalDeduction4;
        public decimal? CumOtherLegalDeduction4
        {
            get { return this.cumOtherLegalDeduction4; }
            set { this.ToChanged("cumOtherLegalDeduction4", this.cumOtherLegalDeduction4, value); this.cumOtherLegalDeduction4 = value; }
        }

        private decimal? cumOtherLegalDeduction5;
        public decimal? CumOtherLegalDeduction5
        {
            get { return this.cumOtherLegalDeduction5; }
            set { this.ToChanged("cumOtherLegalDeduction5", this.cumOtherLegalDeduction5, value); this.cumOtherLegalDeduction5 = value; }
        }

        /// <summary>
        /// Ten numbered slots, 0 to 9, unlike the slots above, which start at 1.
        /// </summary>
        private decimal? cumSysDefine0;
        public decimal? CumSysDefine0
        {
            get { return this.cumSysDefine0; }
            set { this.ToChanged("cumSysDefine0", this.cumSysDefine0, value); this.cumSysDefine0 = value; }
        }

        private decimal? cumSysDefine1;
        public decimal? CumSysDefine1
        {
            get { return this.cumSysDefine1; }
            set { this.ToChanged("cumSysDefine1", this.cumSysDefine1, value); this.cumSysDefine1 = value; }
        }

        private decimal? cumSysDefine2;
        public decimal? CumSysDefine2
        {
            get { return this.cumSysDefine2; }
            set { this.ToChanged("cumSysDefine2", this.cumSysDefine2, value); this.cumSysDefine2 = value; }
        }

        private decimal? cumSysDefine3;
        public decimal? CumSysDefine3
        {
            get { return this.cumSysDefine3; }
            set { this.ToChanged("cumSysDefine3", this.cumSysDefine3, value); this.cumSysDefine3 = value; }
        }

        private decimal? cumSysDefine4;
        public decimal? CumSysDefine4
        {
            get { return this.cumSysDefine4; }
            set { this.ToChanged("cumSysDefine4", this.cumSysDefine4, value); this.cumSysDefine4 = value; }
        }

        private decimal? cumSysDefine5;
        public decimal? CumSysDefine5
        {
            get { return this.cumSysDefine5; }
            set { this.ToChanged("cumSysDefine5", this.cumSysDefine5, value); this.cumSysDefine5 = value; }
        }

        private decimal? cumSysDefine6;
        public decimal? CumSysDefine6
        {
            get { return this.cumSysDefine6; }
            set { this.ToChanged("cumSysDefine6", this.cumSysDefine6, value); this.cumSysDefine6 = value; }
        }

        private decimal? cumSysDefine7;
        public decimal? CumSysDefine7
        {
            get { return this.cumSysDefine7; }
            set { this.ToChanged("cumSysDefine7", this.cumSysDefine7, value); this.cumSysDefine7 = value; }
        }

        private decimal? cumSysDefine8;
        public decimal? CumSysDefine8
        {
            get { return this.cumSysDefine8; }
            set { this.ToChanged("cumSysDefine8", this.cumSysDefine8, value); this.cumSysDefine8 = value; }
        }

        private decimal? cumSysDefine9;
        public decimal? CumSysDefine9
        {
            get { return this.cumSysDefine9; }
            set { this.ToChanged("cumSysDefine9", this.cumSysDefine9, value); this.cumSysDefine9 = value; }
        }

        /// <summary>
        /// The return type is object, so callers cast the result back; that cast always succeeds
        /// because the method only returns an AccumulatedSpecialADDTO.
        /// </summary>
        public override object Clone()
        {
            AccumulatedSpecialADDTO dto = new AccumulatedSpecialADDTO();

            // RecordChange stays false while the copy is filled in and takes the source's value
            // only at the end, after the changed-property list has been copied across.
            dto.RecordChange = false;

            
            // These inherited members are set through their public properties, unlike the fields
            // declared in this class below.
            dto.ID = this.ID;
            dto.Name = this.Name;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;
            // From here on the class's own fields are written directly rather than through their
            // properties, so ToChanged is not called for any of them.
            dto.createdTime = this.createdTime;

            dto.wagesPeriod = this.wagesPeriod;
            // A null person leaves the clone's field at its default of null; without the check,
            // calling Clone on null would throw NullReferenceException. The cast throws
            // InvalidCastException if PersonDTO.Clone returns another type.
            if (this.person != null)
            { dto.person = (Ufida.T.AA.DTO.PersonDTO)this.person.Clone(); }
            // The id is assigned, not cloned, whatever type the object holds.
            dto.idPerson = this.idPerson;
            if (this.department != null)
            { dto.department = (DepartmentDTO)this.department.Clone(); }
            
            dto.idDepartment = this.idDepartment;
            dto.identityNo = this.identityNo;
            // decimal? is a value type, so each amount is copied by value, and a later change to
            // one of the source's fields cannot reach the clone.
            dto.cumChildEducationExpense = this.cumChildEducationExpense;
            dto.cumContinueEducationExpense = this.cumContinueEducationExpense;
            dto.cumHouseLoanInterest = this.cumHouseLoanInterest;
            dto.cumHouseRentExpense = this.cumHouseRentExpense;
            dto.cumElderMaintenanceExpense = this.cumElderMaintenanceExpense;
            dto.cumQYZYNJ = this.cumQYZYNJ;
            dto.cumSYJKBXF = this.cumSYJKBXF;
            dto.cumSYYLBXF = this.cumSYYLBXF;
            dto.cumQT = this.cumQT;
            dto.cumOtherLegalDeduction1 = this.cumOtherLegalDeduction1;
            dto.cumOtherLegalDeduction2 = this.cumOtherLegalDeduction2;
            dto.cumOtherLegalDeduction3 = this.cumOtherLegalDeduction3;
            dto.cumOtherLegalDeduction4 = this.cumOtherLegalDeduction4;
            dto.cumOtherLegalDeduction5 = this.cumOtherLegalDeduction5;
            dto.cumSysDefine0 = this.cumSysDefine0;
            dto.cumSysDefine1 = this.cumSysDefine1;
            dto.cumSysDefine2 = this.cumSysDefine2;
            dto.cumSysDefine3 = this.cumSysDefine3;
            dto.cumSysDefine4 = this.cumSysDefine4;
            dto.cumSysDefine5 = this.cumSysDefine5;
            dto.cumSysDefine6 = this.cumSysDefine6;
            dto.cumSysDefine7 = this.cumSysDefine7;
            dto.cumSysDefine8 = this.cumSysDefine8;
            dto.cumSysDefine9 = this.cumSysDefine9;

            // AddRange appends the source's names to the new object's list, so the clone reports
            // the same changed properties as the source.
            dto.ChangedProperty.AddRange(this.ChangedProperty);
            // Keys are copied in one step and values one by one in the same order, so the value at
            // each index still lines up with the key at that index.
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);

            foreach (object v in this.DynamicPropertyValues)
            {
                // Values that implement ICloneable get their own copy; others, such as a boxed
                // decimal, are added as the same instance, and a null value fails the is test and
                // is added as null. A string does implement ICloneable, but string.Clone returns
                // the same string.
                if (v is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)v).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(v);
                }
            }

            // Because RecordChange is restored last, the flag is false during every assignment
            // above; a source with RecordChange false gives a clone with it false too.
            dto.RecordChange = this.RecordChange;

            return dto;
        }
    }
}
