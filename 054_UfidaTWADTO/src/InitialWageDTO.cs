/*
 * Holds one person's cumulative wage and tax figures for a period as a change-tracked transfer
 * object and produces independent copies of itself. Each property setter hands the field name, the
 * current value and the incoming value to the inherited ToChanged before storing, so every edit
 * made through a property is reported to the base class. Clone builds a fresh instance by writing
 * backing fields directly while the copy's RecordChange is off, then carries over the source's
 * ChangedProperty list and dynamic property keys and values. InitialWageHeadDTO keeps these
 * objects in its InitialWage list and clones them one by one when it is cloned.
 */
using System;
using System.Runtime.Serialization.Json;
using Ufida.T.EAP.Domains;
using System.Collections.Generic;
using Ufida.T.AA.DTO;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// Inherits ID, Name, Code, Ts, Updated, UpdatedBy, RecordChange, ChangedProperty and the two
    /// dynamic property lists from the base DTO; Clone reads and writes those besides the fields
    /// declared here.
    /// </summary>
    [Serializable]
    public class InitialWageDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Backing fields for the properties below; strings and object references start null and
        /// value types start at their defaults (DateTime.MinValue, 0) until a setter or Clone fills
        /// them.
        /// </summary>
        private DateTime createdTime;
        private string period;
        private int idPerson;
        private string personCode;
        private string departmentCode;
        private string personName;
        private int idDepartment;
        private int departmentName;
        /// <summary>
        /// The cumulative amounts from here to cumOtherLegalDeduction5, plus the three tax totals
        /// below, are plain decimals, so an amount that was never set reads as 0 and cannot be told
        /// apart from a real zero.
        /// </summary>
        private decimal cumIncidence;
        private decimal cumIncidenceBeforeTax;
        private decimal cumDeduction;
        private decimal cumChildEducationExpense;
        private decimal cumContinueEducationExpense;
        private decimal cumHouseLoanInterest;
        private decimal cumHouseRentExpense;
        private decimal cumElderMaintenanceExpense;
        private decimal cumOtherLegalDeduction1;
        private decimal cumOtherLegalDeduction2;
        private decimal cumOtherLegalDeduction3;
        private decimal cumOtherLegalDeduction4;
        private decimal cumOtherLegalDeduction5;
        /// <summary>
        /// cumSysDefine0 to cumSysDefine9 are the only nullable amounts in this class; they start
        /// as null, so an unset slot stays distinguishable from 0.
        /// </summary>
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
        private decimal cumTaxThreshold;
        private decimal cumTaxPaid;
        private decimal cumReductionTax;
        private int idInitialWageHead;
        /// <summary>
        /// These three are protected rather than private, so a derived class can assign them
        /// directly and skip the ToChanged call made by the Person, Department and Memo setters.
        /// </summary>
        protected PersonDTO person;
        protected DepartmentDTO department;
        protected string memo;

        /// <summary>
        /// Every property in this class uses the same two-step setter: report the lowercase field
        /// name with the old and new value to ToChanged, then overwrite the field; the getter only
        /// returns the field.
        /// </summary>
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                // ToChanged has to run before the assignment: it receives createdTime while the
                // field still holds the old value, and moving the assignment first would pass the
                // new value as both old and new.
                base.ToChanged("createdTime", createdTime, value);
                createdTime = value;
            }
        }

        public string Period
        {
            get { return period; }
            set
            {
                base.ToChanged("period", period, value);
                period = value;
            }
        }

        public int IdPerson
        {
            get { return idPerson; }
            set
            {
                base.ToChanged("idPerson", idPerson, value);
                idPerson = value;
            }
        }

        public string PersonCode
        {
            get { return personCode; }
            set
            {
                base.ToChanged("personCode", personCode, value);
                personCode = value;
            }
        }

        public string DepartmentCode
        {
            get { return departmentCode; }
            set
            {
                base.ToChanged("departmentCode", departmentCode, value);
                departmentCode = value;
            }
        }

        public string PersonName
        {
            get { return personName; }
            set
            {
                base.ToChanged("personName", personName, value);
                personName = value;
            }
        }

        public int IdDepartment
        {
            get { return idDepartment; }
            set
            {
                base.ToChanged("idDepartment", idDepartment, value);
                idDepartment = value;
            }
        }

        public int DepartmentName
        {
            get { return departmentName; }
            set
            {
                base.ToChanged("departmentName", departmentName, value);
                departmentName = value;
            }
        }

        public decimal CumIncidence
        {
            get { return cumIncidence; }
            set
            {
                base.ToChanged("cumIncidence", cumIncidence, value);
                cumIncidence = value;
            }
        }

        public decimal CumIncidenceBeforeTax
        {
            get { return cumIncidenceBeforeTax; }
            set
            {
                base.ToChanged("cumIncidenceBeforeTax", cumIncidenceBeforeTax, value);
                cumIncidenceBeforeTax = value;
            }
        }

        public decimal CumDeduction
        {
            get { return cumDeduction; }
            set
            {
                base.ToChanged("cumDeduction", cumDeduction, value);
                cumDeduction = value;
            }
        }

        public decimal CumChildEducationExpense
        {
            get { return cumChildEducationExpense; }
            set
            {
                base.ToChanged("cumChildEducationExpense", cumChildEducationExpense, value);
                cumChildEducationExpense = value;
            }
        }

        public decimal CumContinueEducationExpense
        {
            get { return cumContinueEducationExpense; }
            set
            {
                base.ToChanged("cumContinueEducationExpense", cumContinueEducationExpense, value);
                cumContinueEducationExpense = value;
            }
        }

        public decimal CumHouseLoanInterest
        {
            get { return cumHouseLoanInterest; }
            set
            {
                base.ToChanged("cumHouseLoanInterest", cumHouseLoanInterest, value);
                cumHouseLoanInterest = value;
            }
        }

        public decimal CumHouseRentExpense
        {
            get { return cumHouseRentExpense; }
            set
            {
                base.ToChanged("cumHouseRentExpense", cumHouseRentExpense, value);
                cumHouseRentExpense = value;
            }
        }

        public decimal CumElderMaintenanceExpense
        {
            get { return cumElderMaintenanceExpense; }
            set
            {
                base.ToChanged("cumElderMaintenanceExpense", cumElderMaintenanceExpense, value);
                cumElderMaintenanceExpense = value;
            }
        }

        public decimal CumOtherLegalDeduction1
        {
            get { return cumOtherLegalDeduction1; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction1", cumOtherLegalDeduction1, value);
                cumOtherLegalDeduction1 = value;
            }
        }

        public decimal CumOtherLegalDeduction2
        {
            get { return cumOtherLegalDeduction2; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction2", cumOtherLegalDeduction2, value);
                cumOtherLegalDeduction2 = value;
            }
        }

        public decimal CumOtherLegalDeduction3
        {
            get { return cumOtherLegalDeduction3; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction3", cumOtherLegalDeduction3, value);
                cumOtherLegalDeduction3 = value;
            }
        }

        public decimal CumOtherLegalDeduction4
        {
            get { return cumOtherLegalDeduction4; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction4", cumOtherLegalDeduction4, value);
                cumOtherLegalDeduction4 = value;
            }
        }

        public decimal CumOtherLegalDeduction5
        {
            get { return cumOtherLegalDeduction5; }
            set
            {
                base.ToChanged("cumOtherLegalDeduction5", cumOtherLegalDeduction5, value);
                cumOtherLegalDeduction5 = value;
            }
        }

        /// <summary>
        /// Null is accepted here; ToChanged then receives null as the new value, and the getter
        /// returns null rather than 0.
        /// </summary>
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

        public decimal CumTaxThreshold
        {
            get { return cumTaxThreshold; }
            set
            {
                base.ToChanged("cumTaxThreshold", cumTaxThreshold, value);
                cumTaxThreshold = value;
            }
        }

        public decimal CumTaxPaid
        {
            get { return cumTaxPaid; }
            set
            {
                base.ToChanged("cumTaxPaid", cumTaxPaid, value);
                cumTaxPaid = value;
            }
        }

        public decimal CumReductionTax
        {
            get { return cumReductionTax; }
            set
            {
                base.ToChanged("cumReductionTax", cumReductionTax, value);
                cumReductionTax = value;
            }
        }

        public int IdInitialWageHead
        {
            get { return idInitialWageHead; }
            set
            {
                base.ToChanged("idInitialWageHead", idInitialWageHead, value);
                idInitialWageHead = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's PersonDTO reference itself, so later changes made to that
        /// object through another reference also show up here.
        /// </summary>
        public PersonDTO Person
        {
            get { return person; }
            set
            {
                base.ToChanged("person", person, value);
                person = value;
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
        /// Builds a new InitialWageDTO and copies the listed state field by field; numbers, strings
        /// and nullable amounts end up equal to the source, while dynamic property values that
        /// implement ICloneable are duplicated.
        /// </summary>
        public override object Clone()
        {
            InitialWageDTO dto = new InitialWageDTO();
            // The copy's RecordChange is switched off before any values are written and only set
            // to the source's value at the end, so the base-class setters used for ID, Name, Code,
            // Ts, Updated and UpdatedBy run while it is false.
            dto.RecordChange = false;
            dto.ID = this.ID;
            dto.Name = this.Name;
            dto.Code = this.Code;
            dto.Ts = this.Ts;
            // From here on the backing fields are assigned directly instead of through the
            // properties, so ToChanged is not called for them and the copy's change list comes
            // only from the source's list below.
            dto.memo = this.memo;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;
            dto.createdTime = this.createdTime;
            dto.period = this.period;
            dto.idPerson = this.idPerson;
            dto.personCode = this.personCode;
            dto.departmentCode = this.departmentCode;
            dto.personName = this.personName;
            dto.idInitialWageHead = this.idInitialWageHead;
            dto.idDepartment = this.idDepartment;
            dto.departmentName = this.departmentName;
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
            // Nullable amounts are copied as they are, so a null slot in the source stays null in
            // the copy rather than turning into 0.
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
            // Copies the source's ChangedProperty entries, so the clone carries the same change
            // list as the original instead of an empty one.
            dto.ChangedProperty.AddRange(base.ChangedProperty);
            // Keys are copied as they stand; the loop below walks the source values in the same
            // order, so the copy's keys and values keep the same positions as in the source.
            dto.DynamicPropertyKeys.AddRange(base.DynamicPropertyKeys);
            foreach (object entry in base.DynamicPropertyValues)
            {
                // An ICloneable value is duplicated through its own Clone, so replacing or editing
                // the copy's entry does not touch the original; how deep that copy goes depends on
                // the value's Clone.
                if (entry is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)entry).Clone());
                }
                else
                {
                    // Every other value, including null, is added as the same reference and is
                    // therefore shared between source and copy.
                    dto.DynamicPropertyValues.Add(entry);
                }
            }
            // Restored only after all copying, e.g. a source with RecordChange true yields a clone
            // with true whose ChangedProperty matches the source's.
            dto.RecordChange = this.RecordChange;
            return dto;
        }
    }
}
