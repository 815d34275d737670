// Stand-in (037): platform types of Ufida.T.SM.FunctionEnable.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.FunctionEnable.DTO
{
    /// <summary>
    /// Describes one function that can be enabled for an account: its names and texts, the account
    /// information it applies to, and flags for default status and existing voucher data.
    /// </summary>
    public class FunctionSet
    {
        public Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInfo { get; set; }
        public dynamic IsApply { get; set; }
        public string Name { get; set; }
        public string Info { get; set; }
        public string Caption { get; set; }
        public bool IsDefaultFunction { get; set; }
        public bool hasVoucherData { get; set; }
        /// <summary>
        /// These five validators and operators, like IsApply, are dynamic. The compiler checks
        /// nothing stored in or called on them, so any mismatch shows up only at run time.
        /// </summary>
        public dynamic PreFunctionValidate { get; set; }
        public dynamic MutexFunctionValidate { get; set; }
        public dynamic FunctionEnableConsistentOperator { get; set; }
        public dynamic PeriodConsistentOperator { get; set; }
        public dynamic FunctionUpgradeValidate { get; set; }
        public dynamic PeriodStatusValidate { get; set; }
    }
}
