/*
 * Routes each report request to the action class that serves it, runs that action's Excute and
 * returns its ApiReturn. Each public method chooses the action from reportName and creates a new
 * instance on every call, so the per-call state held by AbsAction is never shared between
 * requests.
 */
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.RCHK.UIP

{
    public class ActionFacede
    {
        #region Report //报表分析 

        public ApiReturn LoadData(YlfxRequestContext paras)
        {
            return getLoadDataAction(paras).Excute(paras);
        }

        public ApiReturn GetSetting(YlfxRequestContext paras)
        {
            return getGetSettingAction(paras).Excute(paras);
        }

        public ApiReturn SaveSetting(YlfxRequestContext paras)
        {
            return getSaveZlSettingAction(paras).Excute(paras);
        }

        public ApiReturn ReportAssociate(YlfxRequestContext paras)
        {
            return getReportAssociateAction(paras).Excute(paras);
        }


        private AbsAction<YlfxRequestContext, YlfxLoadInfo> getLoadDataAction(YlfxRequestContext paras)
        {
            AbsAction<YlfxRequestContext, YlfxLoadInfo> action = null;
            // ywyfx goes to the person analysis and fyglfyfx to the expense analysis; any other
            // name, null included, falls to YlfxLoadDataAction.
            switch(paras.reportName)
            {
                case "ywyfx":
                    action = new PersonLoadDataAction();
                    break;
                case "fyglfyfx":
                    action = new ExpenseLoadDataAction();
                    break;
                default:
                    action = new YlfxLoadDataAction();
                    break;
            }
            return action;
        }

        private AbsAction<YlfxRequestContext, YlfxLoadInfo> getGetSettingAction(YlfxRequestContext paras)
        {
            AbsAction<YlfxRequestContext, YlfxLoadInfo> action = null;
            // Only ywyfx has its own settings reader; every other report name shares
            // GetSettingAction.
            if(paras.reportName=="ywyfx")
            {
                action = new PersonGetSettingAction();
            }
            else
            {
                action = new GetSettingAction();
            }
            return action;
        }


        private AbsAction<YlfxRequestContext, YlfxLoadInfo> getSaveZlSettingAction(YlfxRequestContext paras)
        {
            AbsAction<YlfxRequestContext, YlfxLoadInfo> action = null;
            // Saving is split the same way as reading: ywyfx versus every other name.
            if(paras.reportName=="ywyfx")
            {
                action = new PersonSaveSettingAction();
            }
            else
            {
                action = new YlfxSaveZlSettingAction();
            }
            return action;
        }


        private AbsAction<YlfxRequestContext, YlfxLoadInfo> getReportAssociateAction(YlfxRequestContext paras)
        {
            AbsAction<YlfxRequestContext, YlfxLoadInfo> action = null;
            // Only the ywyfx report name maps to an action in this method; for any other name it
            // returns null.
            if(paras.reportName == "ywyfx")
            {
                action = new PersonReportAssociateAction();
            }
            return action;
        }


        #endregion

    }
}
