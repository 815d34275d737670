/*
 * Holds one person's cumulative wage and tax amounts together with two EnumItem period values as a
 * change-tracked transfer object, and clones itself. Unlike InitialWageDTO every amount is
 * nullable, the person and department identifiers are untyped objects, and the periods are
 * EnumItem instances. Each setter passes the field name and the old and new values to the
 * inherited ToChanged before storing. Clone writes fields directly with RecordChange off, clones
 * the person and department objects when present, and copies the change list and dynamic
 * properties from the source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Extends the same base DTO as InitialWageDTO; ID, Name, Code, Ts, Updated, UpdatedBy,
    /// RecordChange and the change and dynamic property lists come from there.
    /// </summary>
    [Serializable]
    public class InitialWageMakeUpDTO : Ufida.T.EAP.Domains.DTO
    {
        private DateTime createdTime;
        /// <summary>
        /// wagesPeriod and wagesPeriodNew are separate EnumItem references; both the setters and
        /// Clone store the same object without copying it.
        /// </summary>
        private EnumItem wagesPeriod;
        private EnumItem wagesPeriodNew;
        /// <summary>
        /// Person and department are each held twice, once as a DTO and once as an untyped id; the
        /// two are set independently and nothing in this class keeps them in step.
        /// </summary>
        private PersonDTO person;
        private object idPerson;
        private DepartmentDTO department;
        private object idDepartment;
        private bool isUsed;
        /// <summary>
        /// Every amount from here to cumReductionTax is decimal?, so a value never set reads as
        /// null rather than 0; code that adds them must handle null, e.g. 100m + null gives null in
        /// C#.
        /// </summary>
        private decimal? cumIncidenceBeforeTax;
        private decimal? cumIncidence;
        private decimal? cumDeduction;
        private decimal? cumChildEducationExpense;
        private decimal? cumContinueEducationExpense;
        private decimal? cumHouseLoanInterest;
        private decimal? cumHouseRentExpense;
        private decimal? cumElderMaintenanceExpense;
        private decimal? cumOtherLegalDeduction1;
        private decimal? cumOtherLegalDeduction2;
        private decimal? cumOtherLegalDeduction3;
        private decimal? cumOtherLegalDeduction4;
        private decimal? cumOtherLegalDeduction5;
        private decimal? cumSysDefine0;
        private decimal? cumSysDefine1;
        private decimal? cumSysDefine2;
        private decimal? cumSysDefine3;
        private decimal? cumSysDefine4;
        private decimal? cumSysDefine5;
        private decimal? cumSysDefine6;
        private decimal? cumSysDefine7;
        private decimal? cumSysDefine8;
        private decimal? cumSysDefine9;
        private decimal? cumTaxThreshold;
        private decimal? cumTaxPaid;
        private decimal? cumReductionTax;
        private string memo;

        /// <summary>
        /// All setters in this class follow one pattern: ToChanged receives the lowercase field
        /// name, the current value and the incoming value, and only then is the field overwritten,
        /// so the base is given the true previous value.
        /// </summary>
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                base.ToChanged("createdTime", createdTime, value);
                createdTime = value;
            }
        }

        public EnumItem WagesPeriod
        {
            get { return wagesPeriod; }
            set
            {
                base.ToChanged("wagesPeriod", wagesPeriod, value);
                wagesPeriod = value;
            }
        }

        public EnumItem WagesPeriodNew
        {
            get { return wagesPeriodNew; }
            set
            {
                base.ToChanged("wagesPeriodNew", wagesPeriodNew, value);
                wagesPeriodNew = value;
            }
        }

        public PersonDTO Person
        {
            get { return person; }
            set
            {
                base.ToChanged("person", person, value);
                person = value;
            }
        }

        /// <summary>
        /// Accepts any object, so the id may arrive as an int, a string or another type; a value
        /// type is boxed on the way in and callers must cast it back to the type that was stored.
        /// </summary>
        public object IdPerson
        {
            get { return idPerson; }
            set
            {
                base.ToChanged("idPerson", idPerson, value);
                idPerson = value;
            }
        }

        public DepartmentDTO Department
        {
            get { return department; }
            set
            {
                base.ToChanged("department", department, value);
                department = value;
            }
        }

        public object IdDepartment
        {
            get { return idDepartment; }
            set
            {
                base.ToChanged("idDepartment", idDepartment, value);
                idDepartment = value;
            }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                base.ToChanged("isUsed", isUsed, value);
                isUsed = value;
            }
        }

        /// <summary>
        /// Assigning null clears the amount; ToChanged gets the previous amount as the old value
        /// and null as the new one.
        /// </summary>
        public decimal? CumIncidenceBeforeTax
        {
            get { return cumIncidenceBeforeTax; }
            set
            {
                base.ToChanged("cumIncidenceBeforeTax", cumIncidenceBeforeTax, value);
                cumIncidenceBeforeTax = value;
            }
        }

        public decimal? CumIncidence
        {
            get { return cumIncidence; }
            set
            {
                base.ToChanged("cumIncidence", cumIncidence, value);
                cumIncidence = value;
            }
        }

        public decimal? CumDeduction
        {
            get { return cumDeduction; }
            set
            {
                base.ToChanged("cumDeduction", cumDeduction, value);
                cumDeduction = value;
            }
        }

        public decimal? CumChildEducationExpense
        {
            get { return cumChildEducationExpense; }
            set
            {
                base.ToChanged("cumChildEducationExpense", cumChildEducationExpense, value);
                cumChildEducationExpense = value;
            }
        }

        public decimal? CumContinueEducationExpense
        {
            get { return cumContinueEducationExpense; }
            set
            {
                base.ToChanged("cumContinueEducationExpense", cumContinueEducationExpense, value);
                cumContinueEducationExpense = value;
            }
        }

        public decimal? CumHouseLoanInterest
        {
            get { return cumHouseLoanInterest; }
            set
            {
                base.ToChanged("cumHouseLoanInterest", cumHouseLoanInterest, value);
                cumHouseLoanInterest = value;
            }
        }

        public decimal? CumHouseRentExpense
        {
            get { return cumHouseRentExpense; }
            set
            {
                base.ToChanged("cumHouseRentExpense", cumHouseRentExpense, value);
                cumHouseRentExpense = value;
            }
        }

        public decimal? CumElderMaintenanceExpense
        {
            get { return cumElderMaintenanceExpense; }
            set
            {
                base.ToChanged("cumElderMaintenanceExpense", cumElderMaintenanceExpense, value);
                cumElderMaintenanceExpense = value;
            }
        }

        public decimal? CumOtherLegalDeduction1
        {
            get { return cumOtherLegalDeduction1; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction1", cumOtherLegalDeduction1, value);
                cumOtherLegalDeduction1 = value;
            }
        }

        public decimal? CumOtherLegalDeduction2
        {
            get { return cumOtherLegalDeduction2; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction2", cumOtherLegalDeduction2, value);
                cumOtherLegalDeduction2 = value;
            }
        }

        public decimal? CumOtherLegalDeduction3
        {
            get { return cumOtherLegalDeduction3; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction3", cumOtherLegalDeduction3, value);
                cumOtherLegalDeduction3 = value;
            }
        }

        public decimal? CumOtherLegalDeduction4
        {
            get { return cumOtherLegalDeduction4; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction4", cumOtherLegalDeduction4, value);
                cumOtherLegalDeduction4 = value;
            }
        }

        public decimal? CumOtherLegalDeduction5
        {
            get { return cumOtherLegalDeduction5; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction5", cumOtherLegalDeduction5, value);
                cumOtherLegalDeduction5 = value;
            }
        }

        public decimal? CumSysDefine0
        {
            get { return cumSysDefine0; }
            set
            {
                base.ToChanged("cumSysDefine0", cumSysDefine0, value);
                cumSysDefine0 = value;
            }
        }

        public decimal? CumSysDefine1
        {
            get { return cumSysDefine1; }
            set
            {
                base.ToChanged("cumSysDefine1", cumSysDefine1, value);
                cumSysDefine1 = value;
            }
        }

        public decimal? CumSysDefine2
        {
            get { return cumSysDefine2; }
            set
            {
                base.ToChanged("cumSysDefine2", cumSysDefine2, value);
                cumSysDefine2 = value;
            }
        }

        public decimal? CumSysDefine3
        {
            get { return cumSysDefine3; }
            set
            {
                base.ToChanged("cumSysDefine3", cumSysDefine3, value);
                cumSysDefine3 = value;
            }
        }

        public decimal? CumSysDefine4
        {
            get { return cumSysDefine4; }
            set
            {
                base.ToChanged("cumSysDefine4", cumSysDefine4, value);
                cumSysDefine4 = value;
            }
        }

        public decimal? CumSysDefine5
        {
            get { return cumSysDefine5; }
            set
            {
                base.ToChanged("cumSysDefine5", cumSysDefine5, value);
                cumSysDefine5 = value;
            }
        }

        public decimal? CumSysDefine6
        {
            get { return cumSysDefine6; }
            set
            {
                base.ToChanged("cumSysDefine6", cumSysDefine6, value);
                cumSysDefine6 = value;
            }
        }

        public decimal? CumSysDefine7
        {
            get { return cumSysDefine7; }
            set
            {
                base.ToChanged("cumSysDefine7", cumSysDefine7, value);
                cumSysDefine7 = value;
            }
        }

        public decimal? CumSysDefine8
        {
            get { return cumSysDefine8; }
            set
            {
                base.ToChanged("cumSysDefine8", cumSysDefine8, value);
                cumSysDefine8 = value;
            }
        }

        public decimal? CumSysDefine9
        {
            get { return cumSysDefine9; }
            set
            {
                base.ToChanged("cumSysDefine9", cumSysDefine9, value);
                cumSysDefine9 = value;
            }
        }

        public decimal? CumTaxThreshold
        {
            get { return cumTaxThreshold; }
            set
            {
                base.ToChanged("cumTaxThreshold", cumTaxThreshold, value);
                cumTaxThreshold = value;
            }
        }

        public decimal? CumTaxPaid
        {
            get { return cumTaxPaid; }
            set
            {
                base.ToChanged("cumTaxPaid", cumTaxPaid, value);
                cumTaxPaid = value;
            }
        }

        public decimal? CumReductionTax
        {
            get { return cumReductionTax; }
            set
            {
                base.ToChanged("cumReductionTax", cumReductionTax, value);
                cumReductionTax = value;
            }
        }

        public string Memo
        {
            get { return memo; }
            set
            {
                base.ToChanged("memo", memo, value);
                memo = value;
            }
        }

        /// <summary>
        /// Returns a new InitialWageMakeUpDTO filled from this one; person and department are
        /// duplicated through their own Clone, while the other reference fields declared here are
        /// shared with the source.
        /// </summary>
        public override object Clone()
        {
            InitialWageMakeUpDTO dto = new InitialWageMakeUpDTO();
            // RecordChange stays false while ID, Name, Code, Ts, Updated and UpdatedBy are set
            // through their base-class setters, and takes the source's value only at the end.
            dto.RecordChange = false;
            dto.ID = this.ID;
            dto.Name = this.Name;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;
            // From memo onward the backing fields are written directly, bypassing the setters and
            // therefore ToChanged.
            dto.memo = this.memo;
            dto.createdTime = this.createdTime;
            dto.wagesPeriod = this.wagesPeriod;
            dto.wagesPeriodNew = this.wagesPeriodNew;
            // Only a non-null person is cloned; when the source's person is null the copy's field
            // keeps its default null, whereas calling Clone on it would throw
            // NullReferenceException.
            if (this.person != null)
            {
                dto.person = (PersonDTO)this.person.Clone();
            }
            // Same null rule as person: a source without a department gives a copy whose
            // department is null.
            if (this.department != null)
            {
                dto.department = (DepartmentDTO)this.department.Clone();
            }
            // The untyped ids are copied as references, so a boxed id or a mutable id object is
            // the same instance in both objects.
            dto.idPerson = this.idPerson;
            dto.idDepartment = this.idDepartment;
            dto.isUsed = this.isUsed;
            dto.cumIncidence = this.cumIncidence;
            dto.cumIncidenceBeforeTax = this.cumIncidenceBeforeTax;
            dto.cumDeduction = this.cumDeduction;
            dto.cumChildEducationExpense = this.cumChildEducationExpense;
            dto.cumContinueEducationExpense = this.cumContinueEducationExpense;
            dto.cumHouseLoanInterest = this.cumHouseLoanInterest;
            dto.cumHouseRentExpense = this.cumHouseRentExpense;
            dto.cumElderMaintenanceExpense = this.cumElderMaintenanceExpense;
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
            dto.cumTaxThreshold = this.cumTaxThreshold;
            dto.cumTaxPaid = this.cumTaxPaid;
            dto.cumReductionTax = this.cumReductionTax;
            // The clone receives the source's ChangedProperty entries, so it carries the same
            // change list as the original.
            dto.ChangedProperty.AddRange(base.ChangedProperty);
            dto.DynamicPropertyKeys.AddRange(base.DynamicPropertyKeys);
            // Values are copied in source order to match the keys added above; ICloneable values
            // are duplicated through Clone, and any other value, including null, is shared by
            // reference.
            foreach (object entry in base.DynamicPropertyValues)
            {
                if (entry is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)entry).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(entry);
                }
            }
            // Set last, so the copy ends with the same RecordChange value as the source, e.g. a
            // source with false yields a clone with false.
            dto.RecordChange = this.RecordChange;
            return dto;
        }
    }
}
