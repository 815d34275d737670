/*
 * Holds a period, a reviser, two carry-forward flags and a list of InitialWageDTO rows as one
 * change-tracked object. Setters report to the inherited ToChanged as the row class does, and
 * Clone produces a copy whose row list holds fresh clones of each row rather than the same
 * objects.
 */
namespace Ufida.T.WA.DTO
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization.Json;
    using Ufida.T.EAP.Domains;

    [Serializable]
    public class InitialWageHeadDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Reviser
        {
            get
            {
                return this.reviser;
            }
            set
            {
                base.ToChanged("reviser", this.reviser, value);
                this.reviser = value;
            }
        }

        public string Period
        {
            get
            {
                return this.period;
            }
            set
            {
                base.ToChanged("period", this.period, value);
                this.period = value;
            }
        }

        public bool IsCarriedForwardOut
        {
            get
            {
                return this.isCarriedForwardOut;
            }
            set
            {
                base.ToChanged("isCarriedForwardOut", this.isCarriedForwardOut, value);
                this.isCarriedForwardOut = value;
            }
        }

        public bool IsCarriedForwardIn
        {
            get
            {
                return this.isCarriedForwardIn;
            }
            set
            {
                base.ToChanged("isCarriedForwardIn", this.isCarriedForwardIn, value);
                this.isCarriedForwardIn = value;
            }
        }

        public IList<InitialWageDTO> InitialWage
        {
            get
            {
                return this.initialWage;
            }
            set
            {
                // Null is ignored: assigning null neither calls ToChanged nor replaces the list,
                // so the field keeps its last list; a non-null list is stored as the caller's own
                // instance, not copied.
                if (value != null)
                {
                    base.ToChanged("initialWage", this.initialWage, value);
                    this.initialWage = value;
                }
            }
        }

        public override object Clone()
        {
            InitialWageHeadDTO dto = new InitialWageHeadDTO();
            dto.RecordChange = false;
            dto.ID = base.ID;
            dto.Ts = base.Ts;
            dto.period = this.period;
            dto.reviser = this.reviser;
            dto.isCarriedForwardOut = this.isCarriedForwardOut;
            dto.isCarriedForwardIn = this.isCarriedForwardIn;
            // Each row is cloned through InitialWageDTO.Clone and appended to the copy's empty
            // list, so editing a cloned row leaves the source row unchanged; this loop needs
            // initialWage to be non-null.
            foreach (InitialWageDTO wage in this.initialWage)
            {
                dto.initialWage.Add((InitialWageDTO)wage.Clone());
            }
            dto.ChangedProperty.AddRange(base.ChangedProperty);
            dto.DynamicPropertyKeys.AddRange(base.DynamicPropertyKeys);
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
            dto.RecordChange = base.RecordChange;
            return dto;
        }

        private string reviser;
        private string period;
        private bool isCarriedForwardOut;
        private bool isCarriedForwardIn;
        /// <summary>
        /// Starts as an empty List and the InitialWage setter refuses null, so Clone's loop can
        /// iterate it without a null check.
        /// </summary>
        private IList<InitialWageDTO> initialWage = new List<InitialWageDTO>();
    }
}
