/*
 * Voucher page context. The business code is fixed at construction and also seeds the voucher type
 * code; that code may be changed later and drives the audit-process check.
 */
using System;
using System.Collections.Generic;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.Base.Context
{
    public class VoucherContext : ContextBase
    {
        private string businessCode;
        private string voucherTypeCode;
        private Dictionary<string, FunctionStateEnum> functionState = new Dictionary<string, FunctionStateEnum>();

        public bool HasAuditProcess
        {
            get
            {
                // An empty or null type code gives false without consulting the system options.
                return !String.IsNullOrEmpty(voucherTypeCode) && GetSystemOption.HasAuditProcess(voucherTypeCode);
            }
        }

        public string BusinessCode
        {
            get { return businessCode; }
        }

        public string VoucherTypeCode
        {
            get { return voucherTypeCode; }
            set { voucherTypeCode = value; }
        }

        internal Dictionary<string, FunctionStateEnum> FunctionState
        {
            get { return functionState; }
        }

        public VoucherContext(string businessCode)
        {
            this.businessCode = businessCode;
            this.voucherTypeCode = this.businessCode;
        }

        /// <summary>
        /// Add throws on a function name that was already set, so each name can be set only once
        /// per context.
        /// </summary>
        public void SetFunctionState(string functionName, FunctionStateEnum state)
        {
            this.functionState.Add(functionName, state);
        }
    }
}
