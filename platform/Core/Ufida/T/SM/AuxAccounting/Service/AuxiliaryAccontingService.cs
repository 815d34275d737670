/*
 * Reads and saves the auxiliary accounting items of the signed-in user's account. Every read goes
 * through GetAuxiliaryAccountTable, and GetAuxiliaryAccounts maps its rows to DTOs. The filtered
 * and by-name lookups work over that mapped list, so each call queries the table afresh.
 * SaveAuxiliaryAccounts writes items back by id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.SM.AuxAccounting.Interface;

namespace Ufida.T.SM.AuxAccounting.Service
{
    /// <summary>
    /// 辅助核算项（plainest form）：账套的 SM_AuxiliaryAccounting，按 indexorder 排。AAType 0 是固定的项（AuxAccDepartment、AuxAccPerson……），
    /// 其余是扩展项可选的档案（启用的名为 ExAuxAcc1..10）。科目（AA_Account）的 Is+名称 为1即用了该项。
    /// </summary>
    public class AuxiliaryAccontingService : IAuxiliaryAcconting
    {
        /// <summary>
        /// Every query here uses the session of the signed-in user's account, not a named data
        /// source.
        /// </summary>
        private static DBSession getDBSession() { return DBSessionFactory.getDBSession(); }

        public DataTable GetAuxiliaryAccountTable()
        {
            return getDBSession().findDataTable("select * from SM_AuxiliaryAccounting order by indexorder");
        }

        public IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts()
        {
            // Null text columns become empty strings, but aatype and indexorder go through
            // Convert.ToInt32 and so need a value. IsApply is true only when isapply comes back as
            // the boolean true.
            return GetAuxiliaryAccountTable().Rows.Cast<DataRow>().Select(dr => new AuxiliaryAccountingDTO
            {
                ID = Convert.ToString(dr["id"]), AAType = Convert.ToInt32(dr["aatype"]), Name = Convert.ToString(dr["name"]), Title = Convert.ToString(dr["title"]), RecordTitle = Convert.ToString(dr["recordtitle"]),
                IndexOrder = Convert.ToInt32(dr["indexorder"]), IsApply = true.Equals(dr["isapply"]), DTOName = Convert.ToString(dr["dtoName"]), DTOID = Convert.ToString(dr["dtoID"]), Description = Convert.ToString(dr["description"])
            }).ToList();
        }

        /// <summary>启用的项（isApply 为 false：所有的项）</summary>
        public IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts(bool isApply)
        {
            return GetAuxiliaryAccounts().Where(d => d.IsApply || !isApply).ToList();
        }

        public AuxiliaryAccountingDTO GetAuxiliaryAccountingDTOByName(string name)
        {
            // Names compare ignoring case. With several matches, the one earliest in indexorder
            // wins; no match gives null.
            return GetAuxiliaryAccounts().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>有科目用了名为 name 的项（AA_Account 的 Is+name 为1）</summary>
        public bool IsAuxiliaryAccountingDictUsed(string name)
        {
            // The name is joined into a column name, so it must be letters and digits only;
            // anything else, null or empty included, answers false without a query. For example,
            // AuxAccPerson counts AA_Account rows where IsAuxAccPerson=1.
            return Regex.IsMatch(name ?? "", "^[A-Za-z0-9]+$") && getDBSession().getCount("AA_Account", "Is" + name + "=1") > 0;
        }

        /// <summary>Keeps each item as given (by its id): title, names, archive, order and whether it is applied.</summary>
        public void SaveAuxiliaryAccounts(IList<AuxiliaryAccountingDTO> dtos)
        {
            DBSession session = getDBSession();
            foreach (AuxiliaryAccountingDTO dto in dtos)
            {
                // Rows are matched by id only, so an item whose id is not in the table writes
                // nothing. Null texts are stored as empty strings and IsApply as 1 or 0. Each item
                // is its own statement.
                session.executeNonQuery("update SM_AuxiliaryAccounting set aatype=@aatype,name=@name,title=@title,recordtitle=@recordtitle,indexorder=@indexorder,isapply=@isapply,dtoName=@dtoName,dtoID=@dtoID,description=@description where id=@id",
                    new SqlParameter("@id", Convert.ToString(dto.ID)), new SqlParameter("@aatype", dto.AAType), new SqlParameter("@name", (object)dto.Name ?? ""), new SqlParameter("@title", (object)dto.Title ?? ""),
                    new SqlParameter("@recordtitle", (object)dto.RecordTitle ?? ""), new SqlParameter("@indexorder", dto.IndexOrder), new SqlParameter("@isapply", dto.IsApply ? 1 : 0),
                    new SqlParameter("@dtoName", (object)dto.DTOName ?? ""), new SqlParameter("@dtoID", (object)dto.DTOID ?? ""), new SqlParameter("@description", (object)dto.Description ?? ""));
            }
        }
    }
}
