/*
 * Member upgrade setting service that adds one batch update, which hands the whole DTO list to Bp
 * in a single call. Other operations come from the entity service base.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;


namespace Ufida.T.ME.Service
{
    public class MemberUpgradeSettingService : BusinessEntityServiceBase<MemberUpgradeSettingBP, MemberUpgradeSettingDTO>, IMemberUpgradeSetting
    {
        //批量修改数据
        public void UpdateList(IList<MemberUpgradeSettingDTO> dtoList)
        {
            Bp.UpdateList(dtoList);
        }
    }
}
