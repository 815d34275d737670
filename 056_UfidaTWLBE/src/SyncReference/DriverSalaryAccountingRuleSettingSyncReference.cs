/*
 * Reference-sync class for driver salary accounting rule DTOs, extending AbstractSyncReference
 * with a list overload.
 */
using System.Collections.Generic;
using Ufida.T.FI;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BE.SyncReference
{
    public class DriverSalaryAccountingRuleSettingSyncReference : AbstractSyncReference
    {
        public void SyncReferenceProperty(IList<DriverSalaryAccountingRuleSettingDTO> list)
        {

        }
    }
}
