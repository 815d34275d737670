/*
 * Account-option operator that on construction calls UaUtil.SMUtil with its full type name and the
 * instance.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRPartnerClassOperator : AbstractOperator
    {
        IList<object> list;
        public AADRPartnerClassOperator()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }
    }
}
