// Stand-in (037): platform types of Ufida.T.SM.DTO.AccountInfo that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.AccountInfo
{
    public class AccBaseInfoOperatorContext
    {
        public dynamic Old { get; set; }
        public dynamic New { get; set; }
    }

    public class AccountContext
    {
        public dynamic busiInfo { get; set; }
        public dynamic accountStruct { get; set; }
        public dynamic versionTypeEnum { get; set; }
    }

    public interface IOptExpressionService
    {
        dynamic ExecuteOptionOperator(params object[] args);
        dynamic ExcuteOptExpressions(params object[] args);
    }
}
