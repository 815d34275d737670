/*
 * Handles user-defined archives in two layers. UserDefineArticleDictService stores the definitions
 * through DTOPersister. UserDefineArticleService reads and writes an archive's entries with plain
 * SQL on a table named from the archive name. SearchPage maps rows to UserDefineArticleDTO. Create
 * checks the code, reads the table's columns, takes max(id)+1 as the ID, and inserts only values
 * whose names are real columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.AA.DTO.UserDefineArticle;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.Stubs;

// 同步工具(042)取数、新增的自定义档案：结构在 eap_userdefinearticledict，一个档案的条目在 eap_<档案名> (id, code, name 及其余的列)。
namespace Ufida.T.AA.Service
{
    /// <summary>自定义档案结构(eap_userdefinearticledict)：查询、新增(ID由本库给出)；其余的问题由服务替身回答。</summary>
    public class UserDefineArticleDictService : IUserDefineArticleDictService
    {
        private readonly IUserDefineArticleDictService standIn = (IUserDefineArticleDictService)ServiceStandIn.Create(typeof(IUserDefineArticleDictService));

        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new UserDefineArticleDictDTO(), new OqlCommand(selectFields, where)); }
        /// <summary>
        /// Both helpers search with no select fields. FindListForReference also drops the
        /// condition.
        /// </summary>
        public IList FindListForReference() { return FindList(null, null); }
        public IList FindListForSet(string where) { return FindList(null, where); }
        public void Create(UserDefineArticleDictDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
        public dynamic ResetMetaDataCache(params object[] args) { return standIn.ResetMetaDataCache(args); }
    }

    /// <summary>自定义档案的条目：按档案名查询(条件、排序)、新增；表中已有其编号的不新增(BusinessException)；列 id, code, name 之外的列是条目的动态字段；以 DTO 名称呼的(项目分类)：写入该 DTO 的表，连同 DTO 自己名为列的属性(上级 idparent)。</summary>
    public class UserDefineArticleService : IUserDefineArticleService
    {
        private static string Table(string articleName)
        {
            // Example: articleName Color gives [eap_Color]. A ] inside the name is doubled, so the
            // bracket quoting stays closed.
            return "[eap_" + (articleName ?? string.Empty).Replace("]", "]]") + "]";
        }

        public List<Ufida.T.EAP.Domains.DTO> SearchPage(string articleName, string where, string orderBy)
        {
            // where and orderBy are appended as SQL text only when they are not blank. All columns
            // are read.
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select * from " + Table(articleName)
                + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where) + (string.IsNullOrWhiteSpace(orderBy) ? "" : " order by " + orderBy));
            List<Ufida.T.EAP.Domains.DTO> list = new List<Ufida.T.EAP.Domains.DTO>();
            foreach (DataRow row in table.Rows)
            {
                UserDefineArticleDTO dto = new UserDefineArticleDTO { ID = row["id"], Code = Convert.ToString(row["code"]), Name = Convert.ToString(row["name"]) };
                // Names are compared lower-cased, so ID, Code or Name columns are not repeated as
                // dynamic fields. DBNull values are skipped, which leaves those fields unset.
                foreach (DataColumn c in table.Columns)
                    if (row[c] != DBNull.Value && !new[] { "id", "code", "name" }.Contains(c.ColumnName.ToLower())) dto.SetDynamicFieldValue(c.ColumnName, row[c]);
                dto.DTOStatus = DTOStatus.Unchanged;
                list.Add(dto);
            }
            return list;
        }

        public void Create(string articleName, Ufida.T.EAP.Domains.DTO dto)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // 以条目的 DTO 名称呼的档案(042 的项目分类 ProjectClassDTO)：该 DTO 的表
            string table = articleName == dto.GetType().Name ? TableAttribute.Of(dto.GetType()) : Table(articleName);
            // A null Code is sent as DBNull. In SQL, code=NULL matches no row, so the check
            // passes.
            if (Convert.ToInt32(db.findValue("select count(*) from " + table + " where code=@code", new SqlParameter("@code", dto.Code ?? (object)DBNull.Value))) > 0)
                throw new BusinessException("编号" + dto.Code + "已存在");
            // where 1=0 returns no rows but the full column list. The set ignores case, so
            // property names match columns such as IdParent.
            HashSet<string> columns = new HashSet<string>(db.findDataTable("select * from " + table + " where 1=0").Columns.Cast<DataColumn>().Select(c => c.ColumnName), StringComparer.OrdinalIgnoreCase);
            // Example: a table whose highest id is 41 gives 42, and an empty table gives 1. The ID
            // is set on the DTO, so callers see it after the insert.
            dto.ID = db.findValue("select isnull(max(id),0)+1 from " + table);
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "id", dto.ID }, { "code", dto.Code }, { "name", dto.Name } };
            // 该 DTO 自己的属性名为列的(项目分类的上级 idparent)
            foreach (System.Reflection.PropertyInfo p in dto.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                if (columns.Contains(p.Name) && p.GetValue(dto, null) != null) values[p.Name] = p.GetValue(dto, null);
            // Dynamic fields fill only columns not already set by id, code, name or a declared
            // property. A DTO value is stored as its ID.
            for (int i = 0; dto.DynamicPropertyKeys != null && i < dto.DynamicPropertyKeys.Count; i++)
            {
                string key = dto.DynamicPropertyKeys[i] as string;
                object value = dto.DynamicPropertyValues[i];
                if (key != null && columns.Contains(key) && !values.ContainsKey(key)) values[key] = value is Ufida.T.EAP.Domains.DTO ? ((Ufida.T.EAP.Domains.DTO)value).ID : value;
            }
            List<string> names = values.Keys.ToList();
            // Column names are bracketed, and each value is bound as @p0, @p1 and so on in key
            // order. A null value becomes DBNull.
            db.executeNonQuery("insert into " + table + " ([" + string.Join("],[", names) + "]) values (" + string.Join(",", names.Select((n, i) => "@p" + i)) + ")",
                names.Select((n, i) => new SqlParameter("@p" + i, values[n] ?? DBNull.Value)).ToArray());
            dto.DTOStatus = DTOStatus.Unchanged;
        }
    }
}
