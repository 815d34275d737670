/*
 * Checks, before the logistics workbench page opens, that the edition allows it and that the user
 * can read the vouchers distribution is based on. The dispatch car workbench code is refused with
 * a business exception when the transport distribution demo check returns true. The LM
 * DistributionBasis option then selects the right to check: 43 needs read on SA03, 104 needs read
 * on SA04 or SA17, and 19 needs read on ST1021. Other values pass unchecked.
 */
using System;
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SCM.Base;
using Ufida.T.SM.WindowStyle.DTO;

namespace Ufida.T.UA.LM.PagePreCondition
{
    public class WorkbenchPreCondition : VoucherPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            if (code == "CCMENUDISPATCHCAR-WORKBENCH" && SCMSystem.CheckIsDemoOverForTransportDistribution())
            {
                throw new BusinessException("SysManage_DemoEdition_NoBuy");
            }
            //做配送时，要检查配送依据单据的查看权限
            var distributionBasis = SCMOption.GetAccValue("LM", "DistributionBasis");
            var msg = "请先去授权{0}的查看权限，再来操作！";
            if (distributionBasis == "43")
            {
                if (!SCMAuth.HaveFucAuth("SA03", "Read"))
                {
                    throw new Exception(string.Format(msg, "销售订单"));
                }
            }
            if (distributionBasis == "104")
            {
                if (!SCMAuth.HaveFucAuth("SA04", "Read") && !SCMAuth.HaveFucAuth("SA17", "Read"))
                {
                    throw new Exception(string.Format(msg, "销货单"));
                }
            }
            if (distributionBasis == "19")
            {
                if (!SCMAuth.HaveFucAuth("ST1021", "Read"))
                {
                    throw new Exception(string.Format(msg, "销售出库单"));
                }
            }
        }
    }
}
