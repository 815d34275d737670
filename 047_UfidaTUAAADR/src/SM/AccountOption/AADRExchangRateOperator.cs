/*
 * Account-option operator whose constructor passes its full type name and the instance to
 * UaUtil.SMUtil, storing the returned list.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using System.Collections;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRExchangRateOperator : AbstractOperator
    {
        IList<object> list;

        public AADRExchangRateOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);

        }
    }
}
