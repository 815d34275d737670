/*
 * Lets validation pass only when no PR_SalesPromotion row has IsPRBatch = 1, checked with one
 * existence query on a session from DBSessionFactory.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBatchValidator : IOptionValidator, IValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string findsql = " select 1 from PR_SalesPromotion  where IsPRBatch = 1 ";
            // A single matching row is enough to throw a BusinessException keyed
            // UAPRIsBatchExistsInSolution, so the method either throws or returns true and never
            // returns false.
            if (session.find(findsql).Count>=1)
            {
                throw new BusinessException("UAPRIsBatchExistsInSolution");
            }
            return true;
        }
    }
}
