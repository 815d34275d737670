/*
 * Represents a desktop solution with a system flag, a role id, an EnumItem role type and a menu
 * code. It owns four child lists: general, left and right solution items, plus indicator entries.
 * Scalar setters report through the inherited ToChanged before storing; the list setters do the
 * same but drop null. Clone deep-copies the children by calling each child's own Clone, so the
 * copy's items are separate objects, while scalar fields are assigned as is. RecordChange is off
 * during the copy and restored afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopSolutionDTO
    [Serializable]
    public class IDesktopSolutionDTO : DTO
    {
        private bool isSystem;
        public bool IsSystem
        {
            get
            {
                return this.isSystem;
            }

            set
            {
                this.ToChanged("isSystem", this.isSystem, value);
                this.isSystem = value;
            }
        }
        /// <summary>
        /// Typed as object and assigned as is in Clone, so the role key keeps whatever type the
        /// caller gave it.
        /// </summary>
        private object roleId;
        public object RoleId
        {
            get
            {
                return this.roleId;
            }

            set
            {
                this.ToChanged("roleId", this.roleId, value);
                this.roleId = value;
            }
        }
        private Ufida.T.EAP.Domains.EnumItem roleType;
        public Ufida.T.EAP.Domains.EnumItem RoleType
        {
            get
            {
                return this.roleType;
            }

            set
            {
                this.ToChanged("roleType", this.roleType, value);
                this.roleType = value;
            }
        }
        /// <summary>
        /// Starts as an empty list, and the setter below refuses null, so a caller cannot replace
        /// the list with null through the property.
        /// </summary>
        private IList<IDesktopSolutionItemDTO> iDesktopSolutionItemDTOs = new List<IDesktopSolutionItemDTO>();
        public IList<IDesktopSolutionItemDTO> IDesktopSolutionItemDTOs
        {
            set
            {
                // A null assignment is silently ignored: ToChanged is not called and the previous
                // list stays in place. To empty the list, call Clear on it instead.
                if (value == null) return;
                // ToChanged receives the old and the new list objects; Add or Remove on the list
                // itself never passes through this setter.
                this.ToChanged("iDesktopSolutionItemDTOs", this.iDesktopSolutionItemDTOs, value);

                this.iDesktopSolutionItemDTOs = value;
            }
            get { return this.iDesktopSolutionItemDTOs; }

        }
        private IList<IDesktopSolutionItemDTO> leftDesktopSolutionItemDtos = new List<IDesktopSolutionItemDTO>();

        public IList<IDesktopSolutionItemDTO> LeftDesktopSolutionItemDtos
        {
            set
            {
                if (value == null) return;
                this.ToChanged("leftDesktopSolutionItemDTOs", this.leftDesktopSolutionItemDtos, value);

                this.leftDesktopSolutionItemDtos = value;
            }
            get { return this.leftDesktopSolutionItemDtos; }

        }

        private IList<IDesktopSolutionItemDTO> rightDesktopSolutionItemDtos = new List<IDesktopSolutionItemDTO>();

        public IList<IDesktopSolutionItemDTO> RightDesktopSolutionItemDtos
        {
            set
            {
                if (value == null) return;
                this.ToChanged("rightDesktopSolutionItemDtos", this.rightDesktopSolutionItemDtos, value);

                this.rightDesktopSolutionItemDtos = value;
            }
            get { return this.rightDesktopSolutionItemDtos; }

        }

        private IList<IDesktopSolutionIndicatorDTO> iDesktopSolutionIndicatorDTOs = new List<IDesktopSolutionIndicatorDTO>();
        public IList<IDesktopSolutionIndicatorDTO> IDesktopSolutionIndicatorDTOs
        {
            set
            {
                if (value == null) return;
                this.ToChanged("iDesktopSolutionIndicatorDTOs", this.iDesktopSolutionIndicatorDTOs, value);

                this.iDesktopSolutionIndicatorDTOs = value;
            }
            get { return this.iDesktopSolutionIndicatorDTOs; }

        }
        private string menuCode;
        public string MenuCode
        {
            get
            {
                return this.menuCode;
            }

            set
            {
                this.ToChanged("menuCode", this.menuCode, value);
                this.menuCode = value;
            }
        }
        public override object Clone()
        {
            IDesktopSolutionDTO dtoObj = new IDesktopSolutionDTO();

            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            dtoObj.isSystem = this.isSystem;
            dtoObj.roleId = this.roleId;
            dtoObj.roleType = this.roleType;
            dtoObj.menuCode = this.menuCode;

            // Each child is cloned through its own Clone, giving the copy new item objects. An
            // item that holds a solution clones that solution too, which in turn clones that
            // solution's own item lists.
            foreach (IDesktopSolutionItemDTO child in this.iDesktopSolutionItemDTOs)
            {
                dtoObj.iDesktopSolutionItemDTOs.Add((IDesktopSolutionItemDTO)child.Clone());
            }

            foreach (IDesktopSolutionItemDTO child in this.leftDesktopSolutionItemDtos)
            {
                dtoObj.leftDesktopSolutionItemDtos.Add((IDesktopSolutionItemDTO)child.Clone());
            }

            foreach (IDesktopSolutionItemDTO  child in this.rightDesktopSolutionItemDtos)
            {
                dtoObj.rightDesktopSolutionItemDtos.Add((IDesktopSolutionItemDTO)child.Clone());
            }

            // Indicators are cloned the same way; a null entry in any of these lists would throw
            // at child.Clone().
            foreach (IDesktopSolutionIndicatorDTO child in this.iDesktopSolutionIndicatorDTOs)
            {
                dtoObj.iDesktopSolutionIndicatorDTOs.Add((IDesktopSolutionIndicatorDTO)child.Clone());
            }
            // Child lists are filled through the fields, not the setters, so no ToChanged call
            // happens during the copy; the change list is then copied from the source.
            dtoObj.ChangedProperty.AddRange(this.ChangedProperty);

            dtoObj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object itemObj in this.DynamicPropertyValues)
            {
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
