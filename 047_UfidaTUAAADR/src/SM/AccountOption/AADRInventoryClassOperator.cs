/*
 * Account-option operator that, when constructed, calls UaUtil.SMUtil with its full type name and
 * itself and keeps the resulting list.
 */
using System.Collections.Generic;
using System.Collections;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRInventoryClassOperator : AbstractOperator
    {
        IList<object> list;
        public AADRInventoryClassOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }
    }
}
