/*
 * Holds per-voucher context. The business code is fixed at construction, and the voucher type code
 * starts equal to it but can be reassigned. Function states are collected in a dictionary keyed by
 * function name.
 */
using System;
using System.Collections.Generic;
using Ufida.T.Util;
using Ufida.T.UIP;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.Base.Context
{
    public class VoucherContext : ContextBase
    {
        private String businessCode;
        private String voucherTypeCode;

        public bool HasAuditProcess
        {
            get
            {
                // The empty-code check short-circuits, so GetSystemOption is never queried without
                // a voucher type code.
                return !string.IsNullOrEmpty(voucherTypeCode)
                       && GetSystemOption.HasAuditProcess(voucherTypeCode);
            }
        }

        public String BusinessCode
        {
            get
            {
                return businessCode;
            }
        }

        public String VoucherTypeCode
        {
            get
            {
                return voucherTypeCode;
            }

            set
            {
                voucherTypeCode = value;
            }
        }

        private Dictionary<string, FunctionStateEnum> functionState = new Dictionary<string, FunctionStateEnum>();
        internal Dictionary<string, FunctionStateEnum> FunctionState
        {
            get
            {
                return functionState;
            }
        }
        public VoucherContext(String businessCode)
        {
            this.businessCode = businessCode;
            this.voucherTypeCode = businessCode;
        }
        public void SetFunctionState(String functionName, FunctionStateEnum state)
        {
            // Dictionary.Add throws ArgumentException if the same function name is set twice, and
            // ArgumentNullException for a null name.
            functionState.Add(functionName, state);
        }
    }
}
