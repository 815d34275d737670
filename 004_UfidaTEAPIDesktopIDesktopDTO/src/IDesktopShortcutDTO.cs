/*
 * Holds a desktop shortcut as a DTO with a URL, order number, EnumItem shortcut type, icon, menu
 * code and an object-typed value in Ideap_idesktopappitem. Each setter hands the field name, old
 * value and new value to the inherited ToChanged before storing. Clone copies the object with
 * RecordChange off, then restores the source's flag.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopShortcutDTO
    [Serializable]
    public class IDesktopShortcutDTO : DTO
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
        /// A plain int with no range check; the setter accepts any value, including negatives and a
        /// number another shortcut already uses.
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
        /// <summary>
        /// Typed as object, so whatever key form the caller supplies is kept unchanged; Clone
        /// copies the reference rather than cloning it.
        /// </summary>
        private object ideap_idesktopappitem;
        public object Ideap_idesktopappitem
        {
            get
            {
                return this.ideap_idesktopappitem;
            }

            set
            {
                this.ToChanged("ideap_idesktopappitem", this.ideap_idesktopappitem, value);
                this.ideap_idesktopappitem = value;
            }
        }
        public override object Clone()
        {
            IDesktopShortcutDTO dtoObj = new IDesktopShortcutDTO();

            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            dtoObj.url = this.url;
            dtoObj.orderNum = this.orderNum;
            dtoObj.shortcutType = this.shortcutType;
            dtoObj.icon = this.icon;
            dtoObj.menuCode = this.menuCode;
            dtoObj.ideap_idesktopappitem = this.ideap_idesktopappitem;
            // The own fields above were copied without their setters, so ToChanged is never
            // reached; the change list is then taken wholesale from the source.
            dtoObj.ChangedProperty.AddRange(this.ChangedProperty);

            dtoObj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object itemObj in this.DynamicPropertyValues)
            {
                // ICloneable values are cloned one by one; other values, and null, are added as
                // the same reference, in the source order that the keys copied just before also
                // follow.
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
