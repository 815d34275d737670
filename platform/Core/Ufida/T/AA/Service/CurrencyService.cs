/*
 * Serves currencies and their exchange rates over DTOPersister and NewDTOPersister. GetNative
 * reads the currency flagged IsNative. FindList lists currencies and then fills each one's
 * ExChangeRateDTOs by a SQL query on AA_ExchangeRate. Create and Update save the currency first
 * and then pass its rates to SaveRates. CheckCurrency throws when a code or name is blank. When no
 * native currency is found, GetNative returns what standIn.GetNative gives.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.Stubs;

namespace Ufida.T.AA.Service
{
    /// <summary>币种：本位币读 AA_Currency（IsNative=1），按条件查询（带汇率 AA_ExchangeRate）、新增(ID由本库给出)、修改（汇率新增的、改过的）；币种须有编码和名称；没有本位币，以及其余的问题，由服务替身回答。</summary>
    public class CurrencyService : ICurrencyService
    {
        private readonly ICurrencyService standIn = (ICurrencyService)ServiceStandIn.Create(typeof(ICurrencyService));

        public CurrencyDTO GetNative()
        {
            int count;
            // count is unused; the ?? turns to standIn only when GetFirst returns null.
            return (CurrencyDTO)new NewDTOPersister().GetFirst(out count, new CurrencyDTO(), new OqlCommand(null, "CurrencyDTO.IsNative = 1")) ?? standIn.GetNative();
        }

        public IList FindList(string selectFields, string where)
        {
            DTOPersister persister = new DTOPersister();
            IList list = persister.Search(new CurrencyDTO(), new OqlCommand(selectFields, where));
            // One extra query per currency: listing 3 currencies costs 1 search plus 3 rate reads.
            // A currency without an ID keeps whatever rate list it had.
            foreach (CurrencyDTO dto in list)
                if (dto.ID != null)
                    dto.ExChangeRateDTOs = persister.ToDTOs(DBSessionFactory.getDBSession().findDataTable("select * from AA_ExchangeRate where idcurrency=@id", new SqlParameter("@id", dto.ID)), new ExChangeRateDTO(), 1, new OqlCommand()).Cast<ExChangeRateDTO>().ToList();
            return list;
        }

        public void Create(CurrencyDTO dto)
        {
            dto.ID = null;
            new DTOPersister().Create(dto);
            // Marks every rate New whatever its status, so on a new currency even a Modified rate
            // is inserted rather than updated.
            foreach (ExChangeRateDTO rate in dto.ExChangeRateDTOs)
                rate.DTOStatus = DTOStatus.New;
            // Runs after Create, so the rates take whatever ID the persister left on dto as their
            // Idcurrency.
            SaveRates(dto);
        }

        public void Update(CurrencyDTO dto)
        {
            new DTOPersister().Update(dto);
            SaveRates(dto);
        }

        /// <summary>The currency's rates: a new one under its ID (the table's next ID), a changed one in its row.</summary>
        private static void SaveRates(CurrencyDTO dto)
        {
            foreach (ExChangeRateDTO rate in dto.ExChangeRateDTOs)
            {
                // Only New and Modified rates are written; a rate with any other status is neither
                // saved nor removed here.
                if (rate.DTOStatus == DTOStatus.New)
                {
                    rate.ID = null;
                    rate.Idcurrency = dto.ID;
                    new DTOPersister().Create(rate);
                }
                else if (rate.DTOStatus == DTOStatus.Modified)
                    new DTOPersister().Update(rate);
            }
        }

        /// <summary>A currency needs its code and its name (the new account's base currency is checked so); else the refusal's code names which is missing.</summary>
        public bool CheckCurrency(CurrencyDTO currency)
        {
            // Convert.ToString turns a null code into an empty string, which counts as blank. The
            // code is checked before the name, so with both missing the refusal is
            // CurrencyCodeIsNull. The method never returns false.
            if (string.IsNullOrWhiteSpace(Convert.ToString(currency.Code))) throw new BusinessException("CurrencyCodeIsNull");
            if (string.IsNullOrWhiteSpace(Convert.ToString(currency.Name))) throw new BusinessException("CurrencyNameIsNull");
            return true;
        }
    }
}
