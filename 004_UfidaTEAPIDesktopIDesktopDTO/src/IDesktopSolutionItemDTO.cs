/*
 * Places one application on a desktop solution. It holds the app item object and an object-typed
 * app item id, the owning solution object and an object-typed solution id. It also holds left and
 * top positions, a decimal width and an int height, and page, panel and item index. Most setters
 * pass the field name, the old value and the new value to the inherited ToChanged before storing.
 * Clone copies the position and id fields and deep-copies the owning solution through
 * IDesktopSolutionDTO.Clone, which in turn clones that solution's item lists.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    #region IDesktopSolutionItemDTO
    [Serializable]
    public class IDesktopSolutionItemDTO : DTO
    {
        private IDesktopAppItemDTO iDesktopAppItemDTO;
        public IDesktopAppItemDTO IDesktopAppItemDTO
        {
            get
            {
                return this.iDesktopAppItemDTO;
            }

            set
            {
                iDesktopAppItemDTO = value;
            }
        }
        /// <summary>
        /// Both the solution object and the ideap_idesktopsolution value are stored, and nothing
        /// here keeps them in step; setting one leaves the other as it was.
        /// </summary>
        private IDesktopSolutionDTO iDesktopSolution;
        public IDesktopSolutionDTO IDesktopSolution
        {
            get
            {
                return this.iDesktopSolution;
            }

            set
            {
                this.ToChanged("iDesktopSolution", this.iDesktopSolution, value);
                this.iDesktopSolution = value;
            }
        }
        private object ideap_idesktopsolution;
        public object Ideap_idesktopsolution
        {
            get
            {
                return this.ideap_idesktopsolution;
            }

            set
            {
                this.ToChanged("ideap_idesktopsolution", this.ideap_idesktopsolution, value);
                this.ideap_idesktopsolution = value;
            }
        }
        private int leftPos;
        public int LeftPos
        {
            get
            {
                return this.leftPos;
            }

            set
            {
                this.ToChanged("leftPos", this.leftPos, value);
                this.leftPos = value;
            }
        }
        private int topPos;
        public int TopPos
        {
            get
            {
                return this.topPos;
            }

            set
            {
                this.ToChanged("topPos", this.topPos, value);
                this.topPos = value;
            }
        }
        /// <summary>
        /// Width is decimal while Height and the positions are int, so fractional widths are kept
        /// but heights are whole numbers.
        /// </summary>
        private decimal width;
        public decimal Width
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
        /// <summary>
        /// Page, Panel and ItemIndex are unchecked ints; any value, including negatives, is stored.
        /// </summary>
        private int page;
        public int Page
        {
            get
            {
                return this.page;
            }

            set
            {
                this.ToChanged("page", this.page, value);
                this.page = value;
            }
        }
        private int panel;
        public int Panel
        {
            get
            {
                return this.panel;
            }

            set
            {
                this.ToChanged("panel", this.panel, value);
                this.panel = value;
            }
        }
        private int itemIndex;

        public int ItemIndex
        {
            get
            {
                return this.itemIndex;
            }

            set
            {
                this.ToChanged("itemIndex", this.itemIndex, value);
                this.itemIndex = value;
            }
        }

        public override object Clone()
        {
            IDesktopSolutionItemDTO dtoObj = new IDesktopSolutionItemDTO();

            dtoObj.RecordChange = false;
            dtoObj.ID = this.ID;
            dtoObj.Name = this.Name;
            dtoObj.Code = this.Code;
            dtoObj.Ts = this.Ts;
            // Only a non-null solution is cloned, so the copy of an item without a solution keeps
            // null there; a non-null one becomes a separate solution with its own cloned item
            // lists.
            if (this.iDesktopSolution != null)
            {
                dtoObj.iDesktopSolution = (IDesktopSolutionDTO)this.iDesktopSolution.Clone();
            }
            // The object-typed id fields are assigned as is, not cloned, so the copy shares these
            // references with the source.
            dtoObj.ideap_idesktopsolution = this.ideap_idesktopsolution;
            dtoObj.leftPos = this.leftPos;
            dtoObj.topPos = this.topPos;
            dtoObj.width = this.width;
            dtoObj.height = this.height;
            dtoObj.ideap_idesktopappitem = this.ideap_idesktopappitem;
            dtoObj.page = this.page;
            dtoObj.panel = this.panel;
            dtoObj.itemIndex = this.itemIndex;
            // Changed properties and dynamic keys are copied after all fields; each ICloneable
            // dynamic value is cloned, while other values are shared.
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
