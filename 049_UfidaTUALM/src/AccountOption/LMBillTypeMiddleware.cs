/*
 * Fills the account-option view model's data sources with the expense voucher bill types whose
 * codes are 00 to 04 and that are neither deleted nor custom. Each enum item becomes an anonymous
 * object with value = Name and displayMember = Code.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Enums;

namespace Ufida.T.UA.LM.AccountOption
{
    public class LMBillTypeMiddleware : IGetAccMiddleware
    {
        #region IGetAccMiddleware 成员

        public void Invork(GetAccMiddlewareContext ctx)
        {
            IEnumService service = ServiceFactory.getService<IEnumService>();
            EnumItem[] enumValues = service.getEnumValuesByName("ExpenseVoucherBillType", " Code in ('00','01','02','03','04') and IsDeleted=0 and CustomUse=0 ", 100);
            // A null result leaves the existing data sources untouched. An empty array still
            // clears them and adds an empty list.
            if (enumValues == null) return;
            var list = new List<object>();
            for (int i = 0; i < enumValues.Length; i++)
            {
                list.Insert(i, new { value = enumValues[i].Name, displayMember = enumValues[i].Code });
            };
            ctx.ViewModel.DataSources.Clear();
            ctx.ViewModel.DataSources.Add((object)list);
        }

        #endregion IGetAccMiddleware 成员
    }
}
