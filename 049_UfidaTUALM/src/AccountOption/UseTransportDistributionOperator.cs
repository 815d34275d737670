/*
 * Sets the Custom flag of the TruckSource and TruckType enums when this option is saved or
 * removed, choosing 0 or 1 from the operation's status and the SM WarehousingLogisticsWage option.
 */
using System;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.LM.AccountOption
{
    ///<summary>
    ///运输配送开关
    ///</summary>
    public class UseTransportDistributionOperator : AbstractOperator
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            AccInformationDTO wageOption = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo("SM", "WarehousingLogisticsWage");
            string sql = "";
            if (dataStatus == DataStatus.Modified && wageOption.Value.Equals("0"))
            {
                sql = "UPDATE dbo.eap_Enum SET Custom=0 WHERE Name IN ('TruckSource','TruckType')";
            }
            // The two checks never both hold: Modified with wage "1" sets 1, and Deleted sets 1
            // whatever the wage value.
            if (dataStatus == DataStatus.Deleted || wageOption.Value.Equals("1"))
            {
                sql = "UPDATE dbo.eap_Enum SET Custom=1 WHERE Name IN ('TruckSource','TruckType')";
            }
            // Other cases, such as Modified with a wage value other than "0" or "1", leave sql
            // empty and skip the update.
            if (!string.IsNullOrEmpty(sql))
            {
                DBSessionFactory.getDBSession().executeNonQuery(sql);
            }
        }
    }
}
