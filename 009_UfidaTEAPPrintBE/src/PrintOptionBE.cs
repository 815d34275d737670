/*
 * Looks up print options by name through NewDTOPersister with an OQL condition. The IEntity
 * methods throw NotImplementedException.
 */
using System;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Entity;

namespace Ufida.T.EAP.Print.BE
{
    public class PrintOptionBE : PrintOptionDTO , IEntity
    {
        public void Create()
        {
            throw new NotImplementedException();
        }

        public void Delete()
        {
            throw new NotImplementedException();
        }

        public void Load()
        {
            throw new NotImplementedException();
        }

        public void Update()
        {
            throw new NotImplementedException();
        }

        public UFTable GetPrintOptionByName(string reportName)
        {
            // Exact name match with single quotes doubled, so reportName must not be null. The
            // caller gets the persister's table rather than a DTO.
            string condition = "PrintOptionDTO.name='" + (reportName.Replace("'", "''")) + "'";
            Ufida.T.EAP.Domains.DTO dto = new PrintOptionDTO();


            DTOPersister persister = new NewDTOPersister();
            return persister.SearchTable(dto, new OqlCommand(string.Empty, condition));
        }
    }
}
