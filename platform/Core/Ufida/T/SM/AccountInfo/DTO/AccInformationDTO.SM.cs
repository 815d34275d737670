// Stand-in (037): the members of AccInformationDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    public partial class AccInformationDTO
    {
        /// <summary>
        /// GetAccountInfoList sets this false only when the row's isvisible reads "0"; FindList
        /// forces it true.
        /// </summary>
        public bool IsVisible { get; set; }
        public string Caption { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// FindList fills this with the option's Name.
        /// </summary>
        public string InfoID { get; set; }
        public string Default { get; set; }
        public bool IsEnable { get; set; }
        public string SysID { get; set; }
        /// <summary>
        /// 1 marks a function option, as FindList and HasFunctionRef select; a null column reads as
        /// 0.
        /// </summary>
        public int OptionType { get; set; }
        public string ParentName { get; set; }
        /// <summary>
        /// Null when the row's ShowIndex is null.
        /// </summary>
        public int? ShowIndex { get; set; }
        public string ClassName { get; set; }
        public string Component { get; set; }
        public string Description { get; set; }
        public string JsExpressionName { get; set; }
        public string AllowVersions { get; set; }
        public string EnumNames { get; set; }
    }
}
