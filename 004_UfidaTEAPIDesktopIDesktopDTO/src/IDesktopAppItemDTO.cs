/*
 * Holds one desktop application entry as a DTO with URL, icon, size, visibility flags, menu code
 * and source information. Each property setter first passes the field's name, its current value
 * and the new value to the inherited ToChanged, then stores the value, so the base class is called
 * before the field changes. Clone builds a detached copy in a fixed order. It turns RecordChange
 * off, copies the base and own fields, and carries over the changed-property list and the dynamic
 * properties. Only then does it restore RecordChange from the source.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopAppItemDTO
    [Serializable]
    public class IDesktopAppItemDTO : DTO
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
                // The old value is read here, before the assignment below; swapping these two
                // lines would hand ToChanged the new value as both old and new.
                this.ToChanged("url", this.url, value);
                this.url = value;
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
        /// <summary>
        /// Stored as an EnumItem, not as one of the string codes in iPubDefine.AppType; nothing in
        /// this class converts between the two forms.
        /// </summary>
        private Ufida.T.EAP.Domains.EnumItem appType;
        public Ufida.T.EAP.Domains.EnumItem AppType
        {
            get
            {
                return this.appType;
            }

            set
            {
                this.ToChanged("appType", this.appType, value);
                this.appType = value;
            }
        }
        private bool isUse;
        public bool IsUse
        {
            get
            {
                return this.isUse;
            }

            set
            {
                this.ToChanged("isUse", this.isUse, value);
                this.isUse = value;
            }
        }
        private int width;
        public int Width
        {
            get
            {
                return this.width;
            }

            set
            {
                this.ToChanged("width", this.width, value);
                this.width = value;
            }
        }
        private int height;
        public int Height
        {
            get
            {
                return this.height;
            }

            set
            {
                this.ToChanged("height", this.height, value);
                this.height = value;
            }
        }
        private string description;
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.ToChanged("description", this.description, value);
                this.description = value;
            }
        }
        /// <summary>
        /// Typed as object, so any key type is accepted; Clone hands the copy the same reference
        /// rather than cloning it.
        /// </summary>
        private object sourceId;
        public object SourceId
        {
            get
            {
                return this.sourceId;
            }

            set
            {
                this.ToChanged("sourceId", this.sourceId, value);
                this.sourceId = value;
            }
        }
        private Ufida.T.EAP.Domains.EnumItem appSourceType;
        public Ufida.T.EAP.Domains.EnumItem AppSourceType
        {
            get
            {
                return this.appSourceType;
            }

            set
            {
                this.ToChanged("appSourceType", this.appSourceType, value);
                this.appSourceType = value;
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
        private string linkUrl;
        public string LinkUrl
        {
            get
            {
                return this.linkUrl;
            }

            set
            {
                this.ToChanged("linkUrl", this.linkUrl, value);
                this.linkUrl = value;
            }
        }
        private string showIn;
        public string ShowIn
        {
            get
            {
                return this.showIn;
            }

            set
            {
                this.ToChanged("showIn", this.showIn, value);
                this.showIn = value;
            }
        }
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
        private bool isVisible;
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.ToChanged("isVisible", this.isVisible, value);
                this.isVisible = value;
            }
        }
        private string component;
        public string Component
        {
            get
            {
                return this.component;
            }

            set
            {
                this.ToChanged("component", this.component, value);
                this.component = value;
            }
        }
        public override object Clone()
        {
            IDesktopAppItemDTO dtoObj = new IDesktopAppItemDTO();

            // RecordChange is switched off before any base property is set, so the ID, Name, Code
            // and Ts assignments below all happen while it is false; the source's value comes back
            // only at the end.
            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            // Own fields are written directly instead of through their properties, so none of
            // these copies reaches ToChanged; strings, EnumItems and the object-typed SourceId are
            // shared with the source, not cloned.
            dtoObj.url = this.url;
            dtoObj.icon = this.icon;
            dtoObj.appType = this.appType;
            dtoObj.isUse = this.isUse;
            dtoObj.width = this.width;
            dtoObj.height = this.height;
            dtoObj.description = this.description;
            dtoObj.sourceId = this.sourceId;
            dtoObj.appSourceType = this.appSourceType;
            dtoObj.menuCode = this.menuCode;
            dtoObj.linkUrl = this.linkUrl;
            dtoObj.showIn = this.showIn;
            dtoObj.isSystem = this.isSystem;
            dtoObj.isVisible = this.isVisible;
            dtoObj.component = this.component;
            // The source's changed-property list is appended as is, so the copy carries the same
            // list of changed properties as the original.
            dtoObj.ChangedProperty.AddRange(this.ChangedProperty);

            // Keys are appended here in source order and the loop below appends values in the same
            // source order, so both dynamic lists follow the original's sequence.
            dtoObj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object itemObj in this.DynamicPropertyValues)
            {
                // A value that implements ICloneable gets its own copy; any other value, including
                // null, is added as the very same reference.
                if (itemObj is ICloneable)
                    dtoObj.DynamicPropertyValues.Add(((ICloneable)itemObj).Clone());
                else
                    dtoObj.DynamicPropertyValues.Add(itemObj);
            }
            // Restoring the source's flag last gives the copy the same RecordChange setting as the
            // original, while every assignment above was made with it false.
            dtoObj.RecordChange = this.RecordChange;
            return dtoObj;
        }
    }
    #endregion
}
