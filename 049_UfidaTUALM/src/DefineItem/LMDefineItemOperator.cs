/*
 * After user-defined items are modified, syncs the logistics user-defined message rows with each
 * public item's title and usage state. For each public item, and for each of the vouchers
 * SaleOrder, SaleDelivery and SaleDispatchVoucher whose id appears in the item's voucher id list,
 * an UPDATE is appended and the built SQL is run on one shared session. GetVoucherId reads voucher
 * ids from eap_Voucher, IsNeedUpdateTitle tests list membership, and EscapeSql quotes the text
 * values placed in the SQL.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Log;
using Ufida.T.EAP.SystemObject;
using Ufida.T.LM.DTO;
using Ufida.T.LM.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.UA.LM;
using Ufida.T.BAP.Base.SMInterface;

namespace Ufida.T.UA.LM.DefineItem
{
    /// <summary>
    /// UDI事后操作处理(几何型)
    /// </summary>
    internal class LMDefineItemOperator : IAfterUDIModifyingOperator
    {
        public LMDefineItemOperator() { }

        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="list"></param>
        public void Operate(IList<UserDefineItemInfo> list)
        {
            // One session serves every statement in the loop and is closed after it.
            DBSession session = DBSessionFactory.getDBSession();
            StringBuilder tmpSql = new StringBuilder();
            foreach (UserDefineItemInfo udi in list)
            {
                // Items that are not public produce no SQL at all.
                if (udi.IsPublic == true)//公共字段
                {
                    #region 销售订单
                    //销售订单
                    if (this.IsNeedUpdateTitle(udi, this.GetVoucherId("SaleOrder")))
                    {
                        // A used item's row gets issystem = 0 and an unused one gets issystem = 1.
                        // The title is written in both cases.
                        if (udi.beUsed == true)
                        {
                            //被使用
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 0,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleOrder' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                       else
                        {
                            //没被使用 标题为空，标题这时不需要更改
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 1,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleOrder' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                    }
                    #endregion
                    #region 物流跟踪表
                    //物流跟踪表
                    if (this.IsNeedUpdateTitle(udi, this.GetVoucherId("SaleDelivery")))
                    {
                        if (udi.beUsed == true)
                        {
                            //被使用
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 0,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleDelivery' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                        else
                        {
                            //没被使用 标题为空，标题这时不需要更改
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 1,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleDelivery' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                    }
                    #endregion
                    #region 物流安排工具表
                    //物流安排工具表
                    if (this.IsNeedUpdateTitle(udi, this.GetVoucherId("SaleDispatchVoucher")))
                    {
                        if (udi.beUsed == true)
                        {
                            //被使用
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 0,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleDispatchVoucher' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                        else
                        {
                            //没被使用 标题为空，标题这时不需要更改
                            tmpSql.AppendLine(@"UPDATE[LM_LMUserDefineMessage] SET issystem = 1,[name] = '" + EscapeSql(udi.Title) + "' WHERE voucher = 'SaleDispatchVoucher' AND code = '" + EscapeSql(udi.FieldName) + "'");
                        }
                    }
                    #endregion
                    //执行差异化sql
                    session.executeNonQuery(tmpSql.ToString());
                }
            }
            session.close();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the text stays inside its SQL literal; for example,
            // it's becomes it''s. Null stays null, and concatenating it yields an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断单据ID列表是否包含指定的ID
        /// </summary>
        /// <param name="item">自定义项</param>
        /// <param name="voucherId">单据ID</param>
        /// <returns></returns>
        private bool IsNeedUpdateTitle(UserDefineItemInfo item, string voucherId)
        {
            bool needUpdate = false;
            // Both sides are wrapped in commas so that only whole entries match. With VoucherIDs
            // "5,12" and voucherId "1", ",5,12," does not contain ",1,", while voucherId "12" does
            // match. A null voucherId becomes ",,", which matches only an empty list or a list
            // with an empty entry.
            string paddedVoucherIds = "," + item.VoucherIDs + ",";
            voucherId = "," + voucherId + ",";
            if (paddedVoucherIds.IndexOf(voucherId) >= 0)
            {
                needUpdate = true;
            }
            return needUpdate;
        }

        /// <summary>
        /// 根据单据名称获取单据ID
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        private string GetVoucherId(string voucherName)
        {
            string voucherId = string.Empty;
            // All three voucher names are read on every call and the requested one is picked from
            // them. A name the query does not return leaves voucherId null through TryGetValue,
            // and duplicate names make Dictionary.Add throw.
            string sql = @"select id,name  from eap_Voucher where name in ('SaleDispatchVoucher','SaleDelivery','SaleOrder')";
            DBSession session = DBSessionFactory.getDBSession();
            UFTable table = session.findTable(sql);
            session.close();
            Dictionary<string, string> di = new Dictionary<string, string>();
            foreach (System.Data.DataRow row in table.DataTable.Rows)
            {
                di.Add(row[1].ToString(), row[0].ToString());
            }
            di.TryGetValue(voucherName, out voucherId);
            return voucherId;
        }
    }
}
