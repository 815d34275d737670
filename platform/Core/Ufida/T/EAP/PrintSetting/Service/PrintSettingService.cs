/*
 * Three services over company-database print tables, each getting its session from
 * DBSessionFactory. PrintSettingService lists the per-voucher print controls in eap_PrintControl
 * and writes edited rows back one DTO at a time. PrintSolutionTypeService reads the
 * SM_PrintSolutionType tree through one shared Find helper, renames a type, copies a type together
 * with its solutions, and deletes a type after its solutions. PrintSolutionService maps the first
 * SM_PrintSolution row stored under a type id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.PrintSetting.DTO;
using Ufida.T.EAP.PrintSetting.Interface;
using Ufida.T.SM.DTO;

namespace Ufida.T.EAP.PrintSetting.Service
{
    /// <summary>按单据类型的打印控制（是否控制、最多打印份数、打印密码）：账套库 eap_PrintControl（schema/printcenter.sql）</summary>
    public class PrintSettingService : IPrintSetting
    {
        public DataTable GetPrintSetTable()
        {
            // Sorting by supMenuName first keeps the controls that share a supMenuName next to
            // each other, then by id within them.
            return DBSessionFactory.getDBSession().findDataTable("select * from eap_PrintControl order by supMenuName, id");
        }

        public void SavePrintSets(List<PrintSettingDTO> dtos)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Only updates existing rows matched by Id, so an unknown Id changes nothing and
            // nothing is inserted. Null Title, Password and PrintOccasion are written as empty
            // strings. IsControl and MaxPrintNum are dynamic, so they must hold a bool and a value
            // the int cast accepts.
            foreach (PrintSettingDTO dto in dtos)
                db.executeNonQuery("update eap_PrintControl set title=@t, iscontrol=@c, Password=@p, maxPrintNum=@m, PrintOccasion=@o where id=@id", new SqlParameter("@t", (object)dto.Title ?? ""), new SqlParameter("@c", dto.IsControl ? 1 : 0),
                    new SqlParameter("@p", (object)dto.Password ?? ""), new SqlParameter("@m", (int)dto.MaxPrintNum), new SqlParameter("@o", (object)dto.PrintOccasion ?? ""), new SqlParameter("@id", (object)dto.Id));
        }
    }

    /// <summary>
    /// 打印方案类型的树：账套库 SM_PrintSolutionType，类型的打印方案在 SM_PrintSolution。改名写类型的名称；复制是同一上级下的新类型
    /// （id 取下一个号，非系统的）带着它的方案的副本；删除连同它的方案。
    /// </summary>
    public class PrintSolutionTypeService : Ufida.T.EAP.Aop.IPrintSolutionType
    {
        public List<PrintSolutionTypeDTO> FindList() { return Find("IdParent is null or IdParent=@p", ""); }

        /// <summary>
        /// Find turns a null idParent into an empty string, so it then finds types with an empty
        /// IdParent but not those with a null one.
        /// </summary>
        public List<PrintSolutionTypeDTO> FindSubList(string idParent) { return Find("IdParent=@p", idParent); }

        /// <summary>
        /// Null when no type has this id.
        /// </summary>
        public PrintSolutionTypeDTO GetPrintSolutionTypeById(string id) { return Find("id=@p", id).FirstOrDefault(); }

        public void Update(PrintSolutionTypeDTO dto)
        {
            // Only the name changes; ID is compared as a string and a null Name is stored as an
            // empty string.
            DBSessionFactory.getDBSession().executeNonQuery("update SM_PrintSolutionType set name=@n where id=@id", new SqlParameter("@n", (object)dto.Name ?? ""), new SqlParameter("@id", Convert.ToString(dto.ID)));
        }

        public void CopySolutionType(string id, string newTypeName)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // The new id is the numeric maximum plus one: ids '1', '2' and '7' give 8, and an
            // empty table gives 1. Casting to integer means every id in the table must be numeric.
            object newId = db.findValue("select isnull(max(cast(id as integer)),0)+1 from SM_PrintSolutionType");
            // The copy keeps code, leaf flag, visibility, parent, enable flag and InId of the
            // source, takes the new name and is marked non-system. The second statement copies the
            // source type's solutions under the new type id, with id taken as the SM_PrintSolution
            // maximum plus one. An unknown source id inserts nothing in either table.
            db.executeNonQuery("insert into SM_PrintSolutionType(id,code,name,IsLeaf,IsSystem,Visible,IdParent,IsEnable,InId) select @new,code,@n,IsLeaf,0,Visible,IdParent,IsEnable,InId from SM_PrintSolutionType where id=@id;"
                + " insert into SM_PrintSolution(id,code,name,ObjectName,IdQuerySolution,PrintSolutionType,idPrintSolutionType) select (select isnull(max(cast(id as integer)),0)+1 from SM_PrintSolution),code,name,ObjectName,IdQuerySolution,@new,idPrintSolutionType from SM_PrintSolution where PrintSolutionType=@id",
                new SqlParameter("@new", Convert.ToString(newId)), new SqlParameter("@n", newTypeName ?? ""), new SqlParameter("@id", id));
        }

        public void Detete(string id)
        {
            // Solutions are removed before their type; child types of the deleted type are left in
            // place.
            DBSessionFactory.getDBSession().executeNonQuery("delete from SM_PrintSolution where PrintSolutionType=@id; delete from SM_PrintSolutionType where id=@id", new SqlParameter("@id", id));
        }

        private static List<PrintSolutionTypeDTO> Find(string where, string idParent)
        {
            // The where text is concatenated, and only the three finders of this class supply it,
            // each with its value bound as @p. Flag turns null or 0 into false, a null InId
            // becomes 0, and a non-string name or IdParent becomes null.
            return DBSessionFactory.getDBSession().findDataTable("select * from SM_PrintSolutionType where " + where + " order by InId", new SqlParameter("@p", idParent ?? "")).Rows.Cast<DataRow>()
                .Select(r => new PrintSolutionTypeDTO { ID = r["id"], Name = r["name"] as string, IsLeaf = Flag(r, "IsLeaf"), IsSystem = Flag(r, "IsSystem"), Visible = Flag(r, "Visible"), IsEnable = Flag(r, "IsEnable"),
                    IdParent = r["IdParent"] as string, InId = r["InId"] == DBNull.Value ? 0 : Convert.ToInt32(r["InId"]) }).ToList();
        }

        /// <summary>
        /// Null and 0 are false; any other number, such as 1 or -1, is true.
        /// </summary>
        private static bool Flag(DataRow r, string column) { return r[column] != DBNull.Value && Convert.ToInt32(r[column]) != 0; }
    }

    /// <summary>打印方案：账套库 SM_PrintSolution，一个方案类型（PrintSolutionType 列）一个方案（ObjectName 是报表名）；方案的种类（报表、单据的枚举项）在 idPrintSolutionType 列</summary>
    public class PrintSolutionService : Ufida.T.SM.Interface.IPrintSolution
    {
        public PrintSolutionDTO FindBySolutionTypeID(object typeId)
        {
            // Convert.ToInt32 makes a null typeId 0 and throws on a non-numeric string. Only the
            // first matching row is mapped, or null when none exists; the EnumItem gets just its
            // Id, from idPrintSolutionType.
            return DBSessionFactory.getDBSession().findDataTable("select * from SM_PrintSolution where PrintSolutionType=@t", new SqlParameter("@t", Convert.ToInt32(typeId))).Rows.Cast<DataRow>()
                .Select(r => new PrintSolutionDTO { ID = r["id"], Name = r["name"] as string, ObjectName = r["ObjectName"] as string, IdQuerySolution = r["IdQuerySolution"] as string,
                    PrintSolutionType = new Ufida.T.EAP.Domains.EnumItem { Id = Convert.ToString(r["idPrintSolutionType"]) } }).FirstOrDefault();
        }
    }
}
