/*
 * Reference-sync class for warehousing logistics price setting DTOs; it extends
 * AbstractSyncReference and adds an overload that takes a list of them.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.FI;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BE.SyncReference
{
    public class WarehousingLogisticsPriceSettingSyncReference : AbstractSyncReference
    {

        public void SyncReferenceProperty(IList<WarehousingLogisticsPriceSettingDTO> rddetaillist)
        {
        }
    }
}
