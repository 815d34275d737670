/*
 * Registers this helper type with AjaxPro and links two client scripts into a page. It also
 * defines the plain data holders for a document association query: DocStruct pairs a voucher type
 * and a voucher id with a list of DocBaseInfo, and each DocBaseInfo names one document by id,
 * class, number, accounting year and accounting period. Register has to run while the page is
 * being built, so that the AjaxPro proxy and the script includes are written into the page's
 * output.
 */
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.EAP.WebController;
using Ufida.T.UIP.Util;
using System.Collections;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.UIP.AssociationQueryDoc
{
    /// <summary>
    /// AjaxPro publishes the client proxy for this class under the namespace
    /// AssociationQueryDocHelper, not under the C# type name.
    /// </summary>
    [AjaxPro.AjaxNamespace("AssociationQueryDocHelper")]
    public class AssociationQueryDoc
    {
        /// <summary>
        /// 单据关联查询帮助类
        /// </summary>
        public void Register(Lanmeria.EAP.TSystem.Web.UI.Page page)
        {

            //Register to Ajax
            AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(AssociationQueryDoc), page);
            //register jsFile AssociationQueryDoc.js ->子类中通用方法扩展
            page.ClientScript.RegisterClientScriptInclude("AssociationQueryDoc_js", UrlInfo.GetRelationPath() + "UA/js/AssociationQueryDoc.js");
            // ClientScript keeps one include per type and key, so the two distinct keys make both
            // scripts appear. A repeated Register call on the same page adds nothing new.
            page.ClientScript.RegisterClientScriptInclude("ShowDocHelper__js", UrlInfo.GetRelationPath() + "UA/js/ShowDocHelper.js");
        }
    }

    #region 数据结构帮助类

    /// <summary>
    /// 返回的数据类型通用结构
    /// </summary>
    public class DocStruct
    {
        //添加参数类型 单据类型  class
        private string _voucherTypeId = string.Empty;
        //添加参数 单据类型 id
        private object _voucherId = string.Empty;
        //添加参数 查询返回类型- 对象列表
        private IList<DocBaseInfo> _docBaseInfoList = new List<DocBaseInfo>();

        public string VoucherTypeId
        {
            get { return _voucherTypeId; }
            set { _voucherTypeId = value; }
        }

        /// <summary>
        /// Typed as object and initialised to an empty string, so it holds whatever id form a
        /// caller assigns.
        /// </summary>
        public object VoucherId
        {
            get { return _voucherId; }
            set { _voucherId = value; }
        }

        public IList<DocBaseInfo> DocBaseInfoList
        {
            get { return _docBaseInfoList; }
            set { _docBaseInfoList = value; }
        }
    }

    /// <summary>
    /// 单据基本信息类型
    /// </summary>
    public class DocBaseInfo
    {

        private string _docId = string.Empty;
        private string _docClass = string.Empty;
        private string _docNo = string.Empty;
        /// <summary>
        /// Year and period stay 0 until a caller sets them.
        /// </summary>
        private int _accountingYear = 0;
        private int _accountingPeriod = 0;

        public string DocId
        {
            get { return _docId; }
            set { _docId = value; }
        }

        public string DocClass
        {
            get { return _docClass; }
            set { _docClass = value; }
        }

        public string DocNo
        {
            get { return _docNo; }
            set { _docNo = value; }
        }

        public int AccountingYear
        {
            get { return _accountingYear; }
            set { _accountingYear = value; }
        }

        public int AccountingPeriod
        {
            get { return _accountingPeriod; }
            set { _accountingPeriod = value; }
        }

    }

    #endregion
}
