/*
 * Loads one TaxTemplateMapDTO by database id through an OqlCommand passed to
 * NewDTOPersister.SearchByID, casting the result.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.TUFO.FormReport.DTO.QuickTax;
using System;

namespace Ufida.T.TUFO.FormReport.BE.QuickTax
{
    /// <summary>
    /// 快速报税一体化组织关联
    /// </summary>
    public class TaxTemplateMapBE
    {
        #region for Ufida.T.EAP.Domains.BusinessArchetype.Query
        /// <summary>
        /// 根据数据库ID寻找
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TaxTemplateMapDTO FindById(Object id)
        {
            OqlCommand command = new OqlCommand();
            command.IncludeAssociation = false;
            command.StandardLevel = 2;
            // The as-cast yields null instead of throwing when the persister returns null or an
            // object of another type.
            return new NewDTOPersister().SearchByID(new TaxTemplateMapDTO(), id, command) as TaxTemplateMapDTO;
        }
        #endregion

    }
}
