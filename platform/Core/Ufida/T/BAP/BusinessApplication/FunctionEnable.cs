/*
 * Enabling or disabling an account function goes through FunctionEnableDispatcher, which validates
 * and then operates, both through AccountOptionDispatcher.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.BAP.BusinessApplication.FunctionEnable
{
    /// <summary>功能启用的操作：启用或停用一项功能时调用，要改数据的语句交给 SetOptionOperatorSql</summary>
    public abstract class AbstractFunctionEnableOperator
    {
        internal readonly List<string> OptionOperatorSqls = new List<string>();

        public abstract void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus);

        public void SetOptionOperatorSql(string sql)
        {
            // Statements are appended in call order with duplicates kept, and the list can be read
            // only inside this assembly.
            OptionOperatorSqls.Add(sql);
        }
    }

    /// <summary>启用或停用一项功能：先校验，再由绑定到这项功能（按名）的操作处理（见 AccountOptionDispatcher）</summary>
    public static class FunctionEnableDispatcher
    {
        public static void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            AccountOptionDispatcher.Validate(accountInfoDTO, dataStatus);
            AccountOptionDispatcher.Operate(accountInfoDTO, dataStatus);
        }
    }
}
