using System;
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.Stubs;

namespace Ufida.T.AA.Service
{
    /// <summary>币种：本位币读 AA_Currency（IsNative=1），按条件查询、新增(ID由本库给出)；币种须有编码和名称；没有本位币，以及其余的问题，由服务替身回答。</summary>
    public class CurrencyService : ICurrencyService
    {
        private readonly ICurrencyService standIn = (ICurrencyService)ServiceStandIn.Create(typeof(ICurrencyService));

        public CurrencyDTO GetNative()
        {
            int count;
            return (CurrencyDTO)new NewDTOPersister().GetFirst(out count, new CurrencyDTO(), new OqlCommand(null, "CurrencyDTO.IsNative = 1")) ?? standIn.GetNative();
        }

        public IList FindList(string selectFields, string where)
        {
            return new DTOPersister().Search(new CurrencyDTO(), new OqlCommand(selectFields, where));
        }

        public void Create(CurrencyDTO dto)
        {
            dto.ID = null;
            new DTOPersister().Create(dto);
        }

        public void Update(CurrencyDTO dto) { standIn.Update(dto); }

        /// <summary>A currency needs its code and its name (the new account's base currency is checked so); else the refusal's code names which is missing.</summary>
        public bool CheckCurrency(CurrencyDTO currency)
        {
            if (string.IsNullOrWhiteSpace(Convert.ToString(currency.Code))) throw new BusinessException("CurrencyCodeIsNull");
            if (string.IsNullOrWhiteSpace(Convert.ToString(currency.Name))) throw new BusinessException("CurrencyNameIsNull");
            return true;
        }
    }
}
