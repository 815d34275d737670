/*
 * Runs a query on the RE_Retail table and returns the resulting rows as a DataTable.
 */
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.RE.DTO;


namespace Ufida.T.RE.BE
{
	/// <summary>
	/// ThirdRetailBE:零售单业务实体类(第三方接口用)
	/// 内容：零售单的相关方法，供第三方调用
	/// </summary>
	public class ThirdRetailBE
	{
        /// <summary>
        /// 获取表
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public DataTable FindTable(string selectedFields, string whereOql)
        {
            //多表关联支持
            string sql = string.Format("select {0} from RE_Retail ", selectedFields);
            // selectedFields goes into the select list exactly as given. whereOql is appended only
            // when it is non-null and non-empty; otherwise every row is returned.
            if (!string.IsNullOrEmpty(whereOql))
            {
                sql += string.Format(" where {0}", whereOql);
            }
            return DBSessionFactory.getDBSession().findDataTable(sql.ToString());
        }
	}
}
