/*
 * Links one indicator to a solution, holding an object-typed solution id and integer user id,
 * group id, group index, indicator id and indicator index. Setters pass the field name, the old
 * value and the new value to the inherited ToChanged before storing. Clone copies every field with
 * RecordChange off and then restores the source's flag.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopSolutionIndicatorDTO
    [Serializable]
    public class IDesktopSolutionIndicatorDTO : DTO
    {
        /// <summary>
        /// The only object-typed field; Clone assigns the same reference, while the int fields are
        /// copied by value.
        /// </summary>
        private object solutionId;
        public object SolutionId
        {
            get
            {
                return this.solutionId;
            }

            set
            {
                this.ToChanged("solutionId", this.solutionId, value);
                this.solutionId = value;
            }
        }
        private int userId;
        public int UserId
        {
            get
            {
                return this.userId;
            }

            set
            {
                this.ToChanged("userId", this.userId, value);
                this.userId = value;
            }
        }
        private int groupId;
        public int GroupId
        {
            get
            {
                return this.groupId;
            }

            set
            {
                this.ToChanged("groupId", this.groupId, value);
                this.groupId = value;
            }
        }
        /// <summary>
        /// GroupIndex and IndicatorIndex have no range or uniqueness check; two indicators can hold
        /// the same index.
        /// </summary>
        private int groupIndex;
        public int GroupIndex
        {
            get
            {
                return this.groupIndex;
            }

            set
            {
                this.ToChanged("groupIndex", this.groupIndex, value);
                this.groupIndex = value;
            }
        }
        private int indicatorId;
        public int IndicatorId
        {
            get
            {
                return this.indicatorId;
            }

            set
            {
                this.ToChanged("indicatorId", this.indicatorId, value);
                this.indicatorId = value;
            }
        }
        private int indicatorIndex;
        public int IndicatorIndex
        {
            get
            {
                return this.indicatorIndex;
            }

            set
            {
                this.ToChanged("indicatorIndex", this.indicatorIndex, value);
                this.indicatorIndex = value;
            }
        }
        public override object Clone()
        {
            IDesktopSolutionIndicatorDTO dtoObj = new IDesktopSolutionIndicatorDTO();

            // The copy assigns fields in a different order from their declarations; order does not
            // matter here because each assignment writes a field directly and none goes through a
            // setter.
            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            dtoObj.groupId = this.groupId;
            dtoObj.userId = this.userId;
            dtoObj.solutionId = this.solutionId;
            dtoObj.groupIndex = this.groupIndex;
            dtoObj.indicatorId = this.indicatorId;
            dtoObj.indicatorIndex = this.indicatorIndex;
            dtoObj.ChangedProperty.AddRange(this.ChangedProperty);

            dtoObj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object itemObj in this.DynamicPropertyValues)
            {
                // ICloneable dynamic values get their own copy; all others, null included, are
                // added as the same reference.
                if (itemObj is ICloneable)
                    dtoObj.DynamicPropertyValues.Add(((ICloneable)itemObj).Clone());
                else
                    dtoObj.DynamicPropertyValues.Add(itemObj);
            }
            dtoObj.RecordChange = this.RecordChange;
            return dtoObj;
        }
    }
    #endregion
}
