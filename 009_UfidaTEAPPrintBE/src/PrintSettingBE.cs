/*
 * Reads and deletes print schemes. Name lookups search PrintSettingDTO through NewDTOPersister,
 * and GetPintSetingDTOByName maps the first returned row into a DTO. Deletion runs parameterized
 * SQL on Eap_PrintSetting through DeleteBySqlWhere. The IEntity methods throw
 * NotImplementedException.
 */
using System;

using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using System.Data.SqlClient;
using System.Data;
using Ufida.T.EAP.DataStruct.Entity;

namespace Ufida.T.EAP.Print.BE
{
    public class PrintSettingBE:PrintSettingDTO,IEntity 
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

        /// <summary>
        /// 根据打印方案名称查询
        /// </summary>
        public UFTable GetPrintSetingByName(string Name)
        {
            string condition = "PrintSettingDTO.name='" + (Name.Replace("'", "''")) + "'";
            Ufida.T.EAP.Domains.DTO dto = new PrintSettingDTO();


            DTOPersister persister = new NewDTOPersister();
            return persister.SearchTable(dto, new OqlCommand(string.Empty, condition));
        }

        public PrintSettingDTO GetPintSetingDTOByName(string Name)
        {
            PrintSettingDTO dto = new PrintSettingDTO();
            // An unknown name gives a DTO with default fields rather than null.
            UFTable settingTable = this.GetPrintSetingByName(Name); 
           if(settingTable != null && settingTable.DataTable.Rows.Count > 0)
           {
               dto.ID = settingTable.DataTable.Rows[0]["id"];
               dto.Name = settingTable.DataTable.Rows[0]["name"].ToString();

               // The flags read true for any text other than "0", so both "1" and an empty DBNull
               // value become true.
               dto.PrintAllPage = settingTable.DataTable.Rows[0]["PrintAllPage"].ToString() != "0";
               dto.PrintPageRange = settingTable.DataTable.Rows[0]["PrintPageRange"].ToString();
               // int.Parse throws when PageCopies, PageVouchers or CopiesSpacing is NULL or not an
               // integer.
               dto.PageCopies = int.Parse(settingTable.DataTable.Rows[0]["PageCopies"].ToString());
               dto.PageVouchers = int.Parse(settingTable.DataTable.Rows[0]["PageVouchers"].ToString());
               dto.PrintSeparator = settingTable.DataTable.Rows[0]["PrintSeparator"].ToString() != "0";
               dto.CopiesSpacing = int.Parse(settingTable.DataTable.Rows[0]["CopiesSpacing"].ToString());
               dto.Collated = settingTable.DataTable.Rows[0]["Collated"].ToString() != "0";
               dto.DynPropertyString = settingTable.DataTable.Rows[0]["DynPropertyString"].ToString();
           }

           return dto;
        }


        /// <summary>
        /// 根据名称删除打印方案
        /// </summary>
        public void PrintSetingDeleteBySearchName(string name)
        {
            DeleteBySqlWhere("name=@name", new SqlParameter("@name",name));
        }

        private static void DeleteBySqlWhere(string sqlWhere, params IDataParameter[] parameters)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string sql =
                @"DELETE FROM [Eap_PrintSetting]
      WHERE " + sqlWhere;
            session.executeNonQuery(sql, parameters);
        }
   }
}
