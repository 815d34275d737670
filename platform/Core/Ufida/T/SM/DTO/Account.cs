// Stand-in (037): platform types of Ufida.T.SM.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO
{
    public class Account
    {
        public static class AccountConstant
        {
            /// <summary>The capacities (text, value) a cloud account may be given: the cloud's offer, none here.</summary>
            public static Dictionary<string, string> CapacityDropDownList { get; } = new Dictionary<string, string>();
        }
    }

    public class ActivateContext
    {
        public dynamic dsName { get; set; }
        public dynamic busiInfo { get; set; }
        public dynamic VersionType { get; set; }
        public dynamic md5Password { get; set; }
        public dynamic isLogin { get; set; }
    }

    /// <summary>备份到 OSS 的结果：账套、时间、OSS 路径、消息</summary>
    public class Backup2OssRecord
    {
        public string BackupMsg { get; set; }
        public string DsName { get; set; }
        public string BackupTime { get; set; }
        public string BackupPath { get; set; }
    }

    /// <summary>A user authorised to see a board.</summary>
    public class BoardAuth
    {
        public int IdBoard { get; set; }
        public string IdUser { get; set; }
    }

    /// <summary>The boards a user is authorised to (their ids, comma-separated), as GetBoardUsers lists them.</summary>
    public class BoardAuthInfo
    {
        public string userId { get; set; }
        public string userBoards { get; set; }
    }

    /// <summary>The reports a board shows.</summary>
    public class BoardReportItem
    {
        public int IdBoard { get; set; }
        public List<Ufida.T.EAP.Aop.BoardReport> Reports { get; set; }
    }

    public class BoardValue
    {
        public dynamic id { get; set; }
        public dynamic name { get; set; }
        public dynamic remark { get; set; }
        public dynamic timer { get; set; }
        public dynamic bgcolor { get; set; }
    }

    public class BusinessInfo
    {
        public dynamic BuyInfos { get; set; }
        public Ufida.T.EAP.DataStruct.Context.VersionTypeEnum? VersionType { get; set; }
        public string CDKey { get; set; }
        public string CardNo { get; set; }
        public string UserName { get; set; }
        public object AccountId { get; set; }
        public string CloudUserId { get; set; }
        public string Password { get; set; }
        public string Regionid { get; set; }
        public string MainOrgId { get; set; }
        public string DsName { get; set; }
        public int Users { get; set; }
        public string OrgId { get; set; }
        public dynamic YkjFlag { get; set; }
        public string YKJMobile { get; set; }
        public string ProductName { get; set; }
        public string OrgName { get; set; }
        public string RegistCode { get; set; }
        public dynamic isMobile { get; set; }
    }

    public class PrintSolutionDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic ObjectName { get; set; }
        public dynamic IdQuerySolution { get; set; }
        /// <summary>方案的种类（枚举项：1567 报表，1566 单据）</summary>
        public Ufida.T.EAP.Domains.EnumItem PrintSolutionType { get; set; }
    }

    public class PrintSolutionTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsLeaf { get; set; }
        public bool IsSystem { get; set; }
        public bool Visible { get; set; }
        public string IdParent { get; set; }
        public bool IsEnable { get; set; }
        public int InId { get; set; }
    }

    public class ReturnValue
    {
        public dynamic type { get; set; }
        public dynamic errorcode { get; set; }
        public dynamic message { get; set; }
        public dynamic resultdata { get; set; }
    }

    /// <summary>A screen of the big-screen page: the board it shows and where.</summary>
    public class ScreenLocation
    {
        public int ID { get; set; }
        public string ScreenName { get; set; }
        public int IdBoard { get; set; }
        public string Location { get; set; }
    }

    public class TraceContext
    {
    }
}
