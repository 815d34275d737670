/*
 * Adds no members, so every hook inherited from the report base stays an empty call.
 */
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    public class DistributionDetailRptDIEnable : AbstractDIFunctionEnableForReport
    {

    }
}
