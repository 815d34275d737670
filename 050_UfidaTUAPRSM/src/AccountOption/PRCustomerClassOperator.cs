/*
 * On construction, asks UaUtil.SMUtil for a list keyed by this object's runtime type name, passing
 * the object itself, and keeps the result in the list field.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRCustomerClassOperator : AbstractOperator
    {
        IList<Object> list;
        public PRCustomerClassOperator()
        {
            list = UaUtil.SMUtil(GetType().FullName, this);
        }
    }
}
