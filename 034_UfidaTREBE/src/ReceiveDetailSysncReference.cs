/*
 * Fills the bank account reference on receive detail rows, then fills the currency of each loaded
 * bank account, in two passes of the base sync.
 */
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.DTO;
using System.Collections.Generic;
namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 引用同步
    /// </summary>
    public class ReceiveDetailSysncReference : AbstractSyncReference
    {
        /// <summary>
        /// 引用属性同步
        /// </summary>
        /// <param name="dtoList"></param>
        public override void SyncReferenceProperty(IList<EAP.Domains.DTO> dtoList)
        {               
            string strField = "BankAccount";
            // idcurrency is fetched with each account so the second pass has the currency key to
            // resolve.
            string str = "ID,Name,Code,BankName,BankNo,VirtualPay,BankNoType.{Id,Name,Code},idcurrency,";

            base.SyncReferenceProperty(dtoList, new BankAccountDTO(), "idbankaccount", strField, str);

            IList<EAP.Domains.DTO> l = new List<EAP.Domains.DTO>();
            foreach (var dto in dtoList)
            {
                // Every item must be a ReceiveDetailDTO, or this cast throws.
                var dto2 = (ReceiveDetailDTO)dto;
                if (dto2.IdbankAccount != null)
                {
                    l.Add(dto2.BankAccount);
                }
            }
            //银行账户带出币种
            string _CurrencyFiledName = "Currency";
            string _Str = "Name,ID,Code,ExchangeRate,CalDirection.{Id,Name,Code}";

            if (l.Count >= 1)
            {
                // The flag is put only on the first account and removed right after the currency
                // sync; the count check keeps an empty list from being indexed.
                l[0].SetDynamicFieldValue("SyncFlagForCount",600);
            }
            base.SyncReferenceProperty(l, new CurrencyDTO(), "Idcurrency", _CurrencyFiledName, _Str);
            if (l.Count >= 1)
            {
                l[0].RemoveDynamicFieldValue("SyncFlagForCount");
            }
        }  
    }
}
