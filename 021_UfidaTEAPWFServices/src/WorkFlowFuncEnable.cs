/*
 * Applies the workflow function switch from the account settings. It builds an update that sets
 * IsNeedWorkFlow on all SM_VoucherType rows and passes it to SetOptionOperatorSql. Command yields
 * a session only when the context has a current user; without one, nothing is done.
 */
using System;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Base.SM.Interface;

using Ufida.T.BAP.BusinessApplication.Runtime;

using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;


namespace Ufida.T.EAP.WF.Services
{
    public class WorkFlowFuncEnable : AbstractFunctionEnableOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            UpdateMenuStatus(accountInfoDTO.Value);
        }

        public static DBSession Command
        {
            get
            {
                if (TPContext.Current.User == null)
                    return null;
                return DBSessionFactory.getDBSession();
            }
        }
        private void UpdateMenuStatus(String bUseWorkFlow)
        {
            string strSql = string.Empty;
            DBSession _command = Command;
            if (_command == null)
                return;
            try
            {
                int useWorkFlow;
                bool useWorkFlowFlag;
                // The value may be numeric or boolean text: 1 stays 1, True becomes 1 and false
                // becomes 0. Anything else returns without setting any SQL.
                if (!int.TryParse(bUseWorkFlow, out useWorkFlow))
                {
                    if (!bool.TryParse(bUseWorkFlow, out useWorkFlowFlag))
                        return;
                    useWorkFlow = useWorkFlowFlag ? 1 : 0;
                }
                // There is no WHERE clause, so the value applies to every voucher type.
                strSql = "update SM_VoucherType set IsNeedWorkFlow=" + useWorkFlow;
                this.SetOptionOperatorSql(strSql);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // The session from Command is closed on every path past the null check.
                _command.close();
            }
        }

        private IMenuService MenuService = ServiceFactory.getService<IMenuService>();



    }
}
