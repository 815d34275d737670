using System;
using System.Collections;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// The card template's other half: reads the archive's records through its service I (FindById, and
    /// FindList on DefaultWhereSql for paging: the records in the service's order), keeping totalCount and
    /// currentIndex.
    /// </summary>
    public abstract partial class BaseInfoCardTemplate<I, M>
    {
        protected virtual M GetDTOByID(object id)
        {
            return InvokeMethod("FindById", new object[] { id }) as M;
        }

        private IList FindAll()
        {
            IList list = InvokeMethod("FindList", new object[] { DefaultWhereSql }) as IList ?? new ArrayList();
            totalCount = list.Count;
            return list;
        }

        /// <summary>The last record (null when there is none); dto gives only its type.</summary>
        protected virtual M GetLastDTO(M dto)
        {
            IList list = FindAll();
            currentIndex = list.Count - 1;
            return list.Count == 0 ? null : list[currentIndex] as M;
        }

        protected virtual M GetNextDTO(M dto)
        {
            return GetNeighbour(dto, 1);
        }

        protected virtual M GetPrevDTO(M dto)
        {
            return GetNeighbour(dto, -1);
        }

        private M GetNeighbour(M dto, int step)
        {
            IList list = FindAll();
            int i = 0;
            while (i < list.Count && !Equals(Convert.ToString(((DTO)list[i]).ID), Convert.ToString(dto == null ? null : dto.ID))) i++;
            if (i == list.Count) return null;
            currentIndex = i + step;
            return currentIndex < 0 || currentIndex >= list.Count ? null : list[currentIndex] as M;
        }

        /// <summary>The record the card shows (with the values entered); after a post, the record of the ID its voucher posted (none: a new one).</summary>
        protected virtual M GetDTO()
        {
            if (IsPostBack && voucher.DTO == null) voucherHelper.SetDTO(string.IsNullOrEmpty(voucher.PostedID) ? GetInstance() : GetDTOByID(voucher.PostedID));
            return voucherHelper.GetDTO() as M;
        }

        /// <summary>
        /// A response ended in Load (052's message page: Response.End) ends the page here: Mono raises the abort again at the end of
        /// Run's catch only when the thread has caught no exception in a higher frame before, else the page would go on and render.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if ((System.Threading.Thread.CurrentThread.ThreadState & System.Threading.ThreadState.AbortRequested) != 0) Response.End();
        }

        /// <summary>The name of the form field the card's toolbar posts its function in.</summary>
        private const string ToolbarField = "toolbar";

        /// <summary>A post of the card's toolbar: the card's state as its voucher posted it, then the function posted (Save, PrevPage, NextPage, Copy) runs.</summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            string function = Request.Form[ToolbarField];
            if (!IsPostBack || voucherHelper == null || string.IsNullOrEmpty(function)) return;
            ResumeState(false);
            SetAction(function);
            ExecuteAction(function);
        }

        /// <summary>The card's toolbar: a button posting each function the card runs; Save is disabled where the card disables btnSave.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            System.Text.StringBuilder toolbar = new System.Text.StringBuilder("<div id=\"toolbar\">");
            foreach (string function in new[] { "Save", "PrevPage", "NextPage", "Copy" })
            {
                FunctionState state = GetCardFunction(function == "Save" ? "btnSave" : function);
                if (state != FunctionState.Unvisible)
                    toolbar.Append("<button type=\"submit\" name=\"" + ToolbarField + "\" value=\"" + function + "\"" + (state == FunctionState.Disable ? " disabled=\"disabled\"" : "") + ">" + function + "</button>");
            }
            Form.Controls.AddAt(0, new System.Web.UI.LiteralControl(toolbar.Append("</div>").ToString()));
        }

        protected virtual M GetInstance()
        {
            return new M();
        }

        /// <summary>A copy to save as a new record: no ID, no time stamp.</summary>
        protected virtual M Copy(M dto)
        {
            M md = (M)dto.Clone();
            md.ID = null;
            md.Ts = null;
            return md;
        }
    }
}
