/*
 * Service for the points-for-gift settings entity. Each added method builds a new
 * IntegralForGiftSettingBP and forwards its arguments. Together they cover redundant field
 * refresh, selection lookups, raw statement execution and a member type check over a settings
 * list.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Data;


namespace Ufida.T.ME.Service
{
    public class IntegralForGiftSettingService : BusinessEntityServiceBase<IntegralForGiftSettingBP, IntegralForGiftSettingDTO>, IIntegralForGiftSetting
    {
        /// <summary>
        /// 刷新从表的冗余属性数据
        /// </summary>
        /// <param name="dtoList"></param>
        public void SyncDetailRefernceProperties(IList<Ufida.T.EAP.Domains.DTO> dtoList)
        {
            #region 刷新冗余字段
            new IntegralForGiftSettingBP().SyncDetailRefernceProperties(dtoList);
            #endregion
        }

        /// <summary>
        /// This returns an array of tables rather than one. The three strings, the body fields, the
        /// where OQL and the order fields, are handed on untouched.
        /// </summary>
        public Ufida.T.EAP.Data.UFTable[] FindForSelection(string bodyFields, string whereOql, string bodyOrderFields)
        {
            return new IntegralForGiftSettingBP().FindForSelection(bodyFields, whereOql, bodyOrderFields);
        }
        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql"></param>
        public void executeNonQuery(string sql)
        {
            new IntegralForGiftSettingBP().executeNonQuery(sql);
        }
        /// <summary>
        /// There is no return value, so the outcome of the check is not reported through a result.
        /// </summary>
        public void CheckIntegralForGiftSettingMemberType(IList<IntegralForGiftSettingDTO> list)
        {
            new IntegralForGiftSettingBP().CheckIntegralForGiftSettingMemberType(list);
        }
    }
}
