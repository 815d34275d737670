/*
 * Account-option operator that registers through UaUtil.SMUtil on construction and extends
 * Operate. After the base operation, an option value of "0" turns multi-kitchen management off in
 * every store, deletes all store stall rows, and resets the StoreDTO and StallDTO caches so
 * neither serves stale data.
 */
using System.Collections.Generic;
using System.Collections;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRIsEnabledMultiKichenManageOperator : AbstractOperator
    {
        IList<object> list;
        public AADRIsEnabledMultiKichenManageOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            // A null DTO or any value other than "0" leaves the store data unchanged.
            if (accountInfoDTO !=null && accountInfoDTO.Value == "0")
            {
                string sql = "UPDATE dbo.AA_DR_Store SET IsEnabledMultiKichenManage=0; DELETE FROM dbo.AA_DR_Store_Stall;";
                DBSession session = DBSessionFactory.getDBSession();
                session.execute(sql);
                DTOCacheManager.ResetCache(session.DsName, "StoreDTO", true, true);
                DTOCacheManager.ResetCache(session.DsName, "StallDTO", true, true);
            }
        }
    }
}
