/*
 * Plain data holders. DocStruct pairs a voucher type id and a voucher id with a list of
 * DocBaseInfo entries. Each entry carries a document id, class, number, accounting year and
 * accounting period. Strings default to empty, the two ints to 0, and the list starts empty rather
 * than null, although every setter accepts whatever is assigned, null included.
 */
using System;
using System.Collections.Generic;
using AjaxPro;

namespace Ufida.T.UIP.AssociationQueryDoc
{
    /// <summary>
    /// 对应AssociationQueryDoc类型
    /// </summary>
    public class DocStruct
    {
        private String _voucherTypeId = String.Empty;
        public String VoucherTypeId
        {
            get
            {
                return _voucherTypeId;
            }
            set
            {
                _voucherTypeId = value;
            }
        }

        /// <summary>
        /// The field is typed object but starts as an empty string, so unset ids read as "" rather
        /// than null.
        /// </summary>
        private Object _voucherId = String.Empty;
        public Object VoucherId
        {
            get
            {
                return _voucherId;
            }
            set
            {
                _voucherId = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole list instance instead of copying its contents.
        /// </summary>
        private IList<DocBaseInfo> _docBaseInfoList = new List<DocBaseInfo>();
        public IList<DocBaseInfo> DocBaseInfoList
        {
            get
            {
                return _docBaseInfoList;
            }
            set
            {
                _docBaseInfoList = value;
            }
        }
    }

    /// <summary>
    /// 对应AssociationQueryDocDTO类
    /// </summary>
    public class DocBaseInfo
    {
        private String _docId = String.Empty;
        public String DocId
        {
            get
            {
                return _docId;
            }
            set
            {
                _docId = value;
            }
        }

        private String _docClass = String.Empty;
        public String DocClass
        {
            get
            {
                return _docClass;
            }
            set
            {
                _docClass = value;
            }
        }

        private String _docNo = String.Empty;
        public String DocNo
        {
            get
            {
                return _docNo;
            }
            set
            {
                _docNo = value;
            }
        }

        /// <summary>
        /// Year and period default to 0 when the DTO fields are never filled.
        /// </summary>
        private int _accountingYear = 0;
        public int AccountingYear
        {
            get
            {
                return _accountingYear;
            }
            set
            {
                _accountingYear = value;
            }
        }

        private int _accountingPeriod = 0;
        public int AccountingPeriod
        {
            get
            {
                return _accountingPeriod;
            }
            set
            {
                _accountingPeriod = value;
            }
        }        
    }

    
}
