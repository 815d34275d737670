/*
 * Adds the IEntity members to the design field DTO, and each of the four throws
 * NotImplementedException, so the class only carries the DTO's data.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Print.DTO;
using System.Data.SqlClient;
using Ufida.T.EAP.DataStruct.Entity;

namespace Ufida.T.EAP.Print.BE
{
    public class PrintDesignFieldBE : PrintDesignFieldDTO, IEntity
    {
        public void  Create()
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
    }
}
