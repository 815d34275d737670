/*
 * Reads voucher type rows from SM_VoucherType by their code, and resolves a DTO instance from the
 * DtoName column through DTOObjectPool.
 */
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.DbHelper;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.DBLayer;

namespace Ufida.T.EAP.WF.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class VoucherUtilBE
    {
        public static DataTable GetVoucherMoudleAndCode(string bizCode)
        {
            string sql = "select ModuleName,Code,Name,id,IsCreditControl,IsHighestPriceControl,IsLowestPriceControl,IsOutSourcePriceControl from SM_VoucherType where code=N'" + PersistUtil.EscapeSqlValue(bizCode) + "'";
            return PersistUtil.GetDataTable(sql);
        }

        public static DTO GetDTOInstanceByBizCode(string bizCode)
        {
            // Expects at least one row for the code: Rows[0] throws when none matches. Only the
            // first row's DtoName is used.
            string dtoName = PersistUtil.GetDataTable("select DtoName from SM_VoucherType where code=N'" + PersistUtil.EscapeSqlValue(bizCode) + "'").Rows[0][0].ToString();
            return GetDTOInstanceByDtoName(dtoName);
        }

        public static DTO GetDTOInstanceByDtoName(string dtoName)
        {
            return DTOObjectPool.getDTOByName(dtoName);
        }
    }
}
