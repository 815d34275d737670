/*
 * Extends the card template for records that have a parent. A hidden field named __parentID starts
 * with the ParentObj query value, and after every successful save the Post_Save handler copies the
 * saved DTO's parent property into that field. Subclasses read the field through ParentID and can
 * rename the property through ParentPropertyName.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.UIP;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.UIP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using System.Web.UI;
using Ufida.T.EAP.WebControls.Controller;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.BAP.Util;
using Ufida.T.UIP.Base.Context;
using System.Data;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.Base.ExceptionHandler;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;

namespace Ufida.T.UIP.BaseInfo
{
    public abstract class GradeCardTemplate<I, M> : BaseInfoCardTemplate<I, M>
        where M : DTO, new()
        where I : class
    {
        private object parent;
        private HiddenField parentID;

        /// <summary>
        /// 上级对象
        /// </summary>
        protected object Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 上级ID
        /// </summary>
        protected string ParentID
        {
            // Reads the hidden field, which exists only after AddHiddenField has run during
            // template setup.
            get { return parentID.Value; }
        }

        public GradeCardTemplate()
        {
            // Subscribing here ties the parent refresh to SaveCard, which raises Post_Save only
            // after Create or Update returns without throwing.
            this.Post_Save += new EventHandler(GradeCardTemplate_Post_Save);
        }

        protected override void AddHiddenField()
        {
            base.AddHiddenField();
            //添加保存隐藏域
            parentID = new HiddenField();
            parentID.ID = "__parentID";
            string parentObj = Request.QueryString["ParentObj"];
            parentID.Value = parentObj;
            Form.Controls.Add(parentID);
        }

        #region 保存上级代码

        private void GradeCardTemplate_Post_Save(object sender, EventArgs e)
        {
            SaveParentState();
        }

        protected virtual void SaveParentState()
        {
            // A null property value leaves the field as it was, so a record saved without a parent
            // keeps the value from the query string or from an earlier save.
            object parentIDValue = CurrentDTO.GetFieldValue(ParentPropertyName);
            if (parentIDValue != null)
            {
                parentID.Value = parentIDValue.ToString();
            }
        }

        protected virtual string ParentPropertyName
        {
            get { return "Idparent"; }
        }
        #endregion
    }
}
