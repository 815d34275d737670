/*
 * Repoints stored references from one partner to another with direct SQL updates. HandleReplace
 * first lets the subclass fill NeedReplaceList through SetNeedReplaceList. For each "DTO:Field"
 * entry it then resolves the DTO name to a table and issues one UPDATE, which puts the remaining
 * partner's ID wherever that column holds the replaced partner's ID. QuotedStr turns each ID into
 * a SQL string literal.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 抽象替换类
    /// </summary>
    public abstract class AbstractReplacePartner
    {
        /// <summary>
        /// 需要替换的字段集合
        /// </summary>
        IList<string> needReplaceList = new List<string>();
        /// <summary>
        /// 需要替换的字段集合
        /// </summary>
        public IList<string> NeedReplaceList
        {
            // Created once per instance and filled only by SetNeedReplaceList through this getter;
            // nothing here clears it.
            get { return needReplaceList; }
        }

        /// <summary>
        /// 替换主要实现方法
        /// </summary>
        /// <param name="beReplacedPartner"></param>
        /// <param name="remainedPartner"></param>
        public virtual void HandleReplace(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {

            //查询出需要替换的字段
            SetNeedReplaceList();
            //查询需要替换的数据
            DBSession dbSession = DBSessionFactory.getDBSession();
            String sqlReplace = string.Empty;
            String table = string.Empty;
            foreach (String replace in this.NeedReplaceList)
            {
                // Entries without a colon give one part and are skipped, and parts after the
                // second are ignored; "RetailSettleDTO:idcustomer" gives the RetailSettleDTO table
                // and the column idcustomer.
                string[] keys = replace.Split(':');
                if (keys.Length >= 2)
                {
                    table = ORM.getTableName(keys[0]);
                    // {1} appears twice, so the same column is both set and matched; only rows
                    // holding the replaced ID change.
                    sqlReplace = " Update {0}  set {1}=" + QuotedStr(remainedPartner.ID.ToString()) + " where {1}= " + QuotedStr(beReplacedPartner.ID.ToString());
                    sqlReplace = string.Format(sqlReplace, table, keys[1]);
                    dbSession.execute(sqlReplace);
                }
            }
        }

        /// <summary>
        /// 需要替换的字段，子类实现(公式为:  DTO:Field)
        /// </summary>
        /// <returns></returns>
        protected virtual void SetNeedReplaceList()
        {

        }
        /// <summary>
        /// sql拼接
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string QuotedStr(string str)
        {
            // Null becomes '' and each single quote is doubled, so ab'c becomes 'ab''c'.
            return "'" + (str ?? string.Empty).Replace("'", "''") + "'";
        }

    }
}
