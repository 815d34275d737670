/*
 * Account-option operator whose constructor hands its own full type name and itself to
 * UaUtil.SMUtil and keeps the returned list in a field.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using System.Collections;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRCurrencyOperator : AbstractOperator
    {
        IList<object> list;
        public AADRCurrencyOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }
    }
}
