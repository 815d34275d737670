/*
 * Deletes print log rows by voucher and saves new entries through NewDTOPersister. Both catch
 * blocks rethrow the exception.
 */
using System;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Dal;
using System.Data.SqlClient;
using Ufida.T.EAP.Domains;
namespace Ufida.T.EAP.Print.BE
{
    public class PrintLogBE
    {
        public PrintLogBE()
		{
		}
        /// <summary>
        /// 根据凭证ID删除打印日志
        /// </summary>
        /// <param name="voucherId">凭证ID</param>
        public void Delete(string voucherId) 
        {
            try
            {
                // A null voucherId becomes an empty string, so the delete removes rows whose
                // voucherId is ''.
                DBSessionFactory.getDBSession().execute("delete from eap_printLog where voucherId='" + (voucherId ?? string.Empty).Replace("'", "''") + "'  ");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Save(PrintLogDTO dto) 
        {
            try
            {
                DTOPersister persister = new NewDTOPersister();
                persister.SaveDto(dto);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
