/*
 * Card template for records that have a parent record. It adds a hidden "__parentID" field seeded
 * from the ParentObj query value. After each save, the Post_Save handler copies the saved DTO's
 * parent property into that field so the parent is posted back. ParentID is only usable after
 * AddHiddenField has run during page setup.
 */
using System;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 有上级档案卡片基类
    /// </summary>
    public abstract class GradeCardTemplate<I, M> : BaseInfoCardTemplate<I, M>
        where I : class
        where M : DTO, new()
    {
        private Object parent;
        protected Object Parent
        {
            get
            {
                return parent;
            }
        }

        private HiddenField parentID;
        protected String ParentID
        {
            get
            {
                return parentID.Value;
            }
        }

        public GradeCardTemplate()
        {
            // Subscribing in the constructor means every save of this card updates the parent
            // field.
            Post_Save += GradeCardTemplate_Post_Save;
        }

        protected override void AddHiddenField()
        {
            base.AddHiddenField();
            parentID = new HiddenField();
            parentID.ID = "__parentID";
            string pID = Request.QueryString["ParentObj"];
            parentID.Value = pID;
            Form.Controls.Add(parentID);
        }

        private void GradeCardTemplate_Post_Save(Object sender, EventArgs e)
        {
            SaveParentState();
        }

        protected virtual void SaveParentState()
        {
            // A null parent value leaves the field's previous value in place.
            Object v = CurrentDTO.GetFieldValue(ParentPropertyName);
            if (v != null)
            {
                parentID.Value = v.ToString();
            }
        }

        protected virtual String ParentPropertyName
        {
            get
            {
                // Subclasses override this when the DTO names its parent field differently.
                return "Idparent";
            }
        }
    }
}
