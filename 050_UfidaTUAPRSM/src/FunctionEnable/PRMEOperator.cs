/*
 * Account-option operator for member enablement that fans out to sub-operators. The constructor
 * takes them from UaUtil.SMUtil by this class's full name. Operate runs the base step first and
 * then each sub-operator in list order with the same account info and data status.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 会员启用时的促销单处理：由各促销单的 PRMEOperatorFor* 子操作完成（同 PRPROperator）
    /// </summary>
    public class PRMEOperator : AbstractOperator
    {
        public IList<object> list;

        public PRMEOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            foreach (object op in list)
            {
                (op as AbstractOperator).Operate(accountInfoDTO, dataStatus);
            }
        }
    }
}
