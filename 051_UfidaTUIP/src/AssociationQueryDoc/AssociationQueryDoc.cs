/*
 * Registers this type for AjaxPro calls on a page and adds two script includes, each resolved
 * against the application's relative path.
 */
using AjaxPro;
using System.Web.UI;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.AssociationQueryDoc
{
    [AjaxNamespace("AssociationQueryDocHelper")]
    public class AssociationQueryDoc
    {
        #region AssociationQueryDocHelper:公用方法脚本

        public void Register(Page page)
        {            
            Utility.RegisterTypeForAjax(typeof(AssociationQueryDoc), page);
            // The include keys let ClientScript emit each script only once per page.
            page.ClientScript.RegisterClientScriptInclude("AssociationQueryDoc_js", UrlInfo.GetRelationPath() + "UA/js/AssociationQueryDoc.js");
            page.ClientScript.RegisterClientScriptInclude("ShowDocHelper__js", UrlInfo.GetRelationPath() + "UA/js/ShowDocHelper.js");
        }

        #endregion
    }
}
