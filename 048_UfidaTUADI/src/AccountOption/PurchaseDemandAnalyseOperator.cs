/*
 * Sets nothing itself: the constructor passes the new instance to the
 * PurchaseDemandAnalyseOperator method of each entry in UaUtil.AccountOptionInstanceList, in list
 * order, and Operate defers entirely to the base class. With an empty list the operator carries
 * only base behaviour.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.BusinessEngine.Menu;
using Ufida.T.EAP.DataStruct.BaseType;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.EAP.Voucher.Print;

namespace Ufida.T.UA.DI.AccountOption
{
    public class PurchaseDemandAnalyseOperator : AbstractOperator
    {
        public override void Operate(SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
        }
        public PurchaseDemandAnalyseOperator()
            : base()
        {
            UaUtil.AccountOptionInstanceList.ForEach(v => v.PurchaseDemandAnalyseOperator(this));
        }
    }
}
