/*
 * Holds a system-level shortcut as a DTO: a URL, an order number, a menu code, an EnumItem
 * shortcut type and an icon. It has the same fields as IDesktopShortcutDTO except the
 * Ideap_idesktopappitem value. Every setter hands the field name, old value and new value to the
 * inherited ToChanged before assigning. Clone builds a copy with RecordChange off, then restores
 * the source's flag.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopSystemShortcutDTO
    [Serializable]
    public class IDesktopSystemShortcutDTO : DTO
    {
        private string url;
        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                this.ToChanged("url", this.url, value);
                this.url = value;
            }
        }
        /// <summary>
        /// Any int is accepted; nothing checks that order numbers are unique or non-negative.
        /// </summary>
        private int orderNum;
        public int OrderNum
        {
            get
            {
                return this.orderNum;
            }

            set
            {
                this.ToChanged("orderNum", this.orderNum, value);
                this.orderNum = value;
            }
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
        private Ufida.T.EAP.Domains.EnumItem shortcutType;
        public Ufida.T.EAP.Domains.EnumItem ShortcutType
        {
            get
            {
                return this.shortcutType;
            }

            set
            {
                this.ToChanged("shortcutType", this.shortcutType, value);
                this.shortcutType = value;
            }
        }
        private string icon;
        public string Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                this.ToChanged("icon", this.icon, value);
                this.icon = value;
            }
        }
        public override object Clone()
        {
            IDesktopSystemShortcutDTO dtoObj = new IDesktopSystemShortcutDTO();

            // Turning RecordChange off first means the base ID, Name, Code and Ts are set while it
            // is false; the own fields below skip their setters entirely.
            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            dtoObj.url = this.url;
            dtoObj.orderNum = this.orderNum;
            dtoObj.menuCode = this.menuCode;
            dtoObj.shortcutType = this.shortcutType;
            dtoObj.icon = this.icon;
            // The source's change list and dynamic keys are appended in source order; each
            // ICloneable dynamic value is cloned, while others are shared.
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
