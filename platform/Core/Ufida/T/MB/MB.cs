/*
 * Declares the mobile audit-control config record and a service returning every configured record
 * as a list.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.MB.DTO
{
    /// <summary>审批控制的检查：ClassName 为 "类型,程序集"</summary>
    [Serializable]
    public class MobileAuditControlConfig
    {
        public string ControlType { get; set; }
        public string ControlVoucher { get; set; }
        /// <summary>
        /// ClassName and MethodName are plain strings; nothing here checks that they name a real
        /// type or method.
        /// </summary>
        public string ClassName { get; set; }
        public string MethodName { get; set; }
    }
}

namespace Ufida.T.MB.Interface
{
    public interface IMBAuditConfigService
    {
        List<Ufida.T.MB.DTO.MobileAuditControlConfig> GetAllMobileAuditControlConfigs();
    }
}
