/*
 * Default data-exchange processor: the factory creates it by voucher name, and the
 * voucher-specific processors extend it. The logged-in user's UserInfo carries a DataSource.
 * Validate saves that value into a thread-static field, swaps in the source account's data source,
 * restores the saved value and returns true. Each of the three helpers throws the "AANoUser"
 * BusinessException when the current user is not logged in. CopyData returns null here.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.UIP.DataExchange
{
    /// <summary>
    /// 基本数据交换处理器
    /// </summary>
    public class BaseDataExchange : Facade.IDataExchange
    {
        /// <summary>
        /// 校验验是否能进行数据交换
        /// </summary>
        /// <param name="srcAccoutDBInfo">原始数据来源帐套信息</param>
        /// <param name="targetAccoutDBInfo">目标帐套信息</param>
        /// <param name="voucherName">单据名</param>
        /// <returns>是否可以进行数据交换</returns>
        public virtual bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo, string voucherName)
        {
            SaveOriginalDataSource();
            this.AlterDataSource(srcAccoutDBInfo);
            // Restore reads OriginalDataSource, so it must follow SaveOriginalDataSource on the
            // same thread; if AlterDataSource throws, the restore is not reached.
            RecoveryOriginalDataSource();
            return true;
        }

        /// <summary>
        /// 把源帐套下的单据数据拷贝到目标帐套中
        /// </summary>
        /// <param name="targetAccoutDBInfo">目标帐套信息</param>
        /// <param name="srcAccoutDBInfo">原始数据来源帐套信息</param>
        /// <param name="voucherName">单据名</param>
        /// <param name="options">可选项</param>
        public virtual OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, Dictionary<string, object> options)
        {
            return null;
        }

        /// <summary>
        /// 更换用户信息中的数据源
        /// </summary>
        /// <param name="dbInfo">当前数据库连接信息</param>
        protected void AlterDataSource(DBInfo dbInfo)
        {
            UserInfo ui = TPContext.Current.User as UserInfo;
            if (!ui.IsLogin)
            {
                throw new BusinessException("AANoUser");
            }
            // Only the user's DataSource changes; the rest of the context user is left as it was.
            ui.DataSource = dbInfo.DataSource;
        }

        /// <summary>
        /// 保存原始数据源
        /// </summary>
        [ThreadStatic]
        public static string OriginalDataSource = string.Empty;

        /// <summary>
        /// 保存原始数据源
        /// </summary>
        protected void SaveOriginalDataSource()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (!userInfo.IsLogin)
            {
                throw new BusinessException("AANoUser");
            }
            // The field is ThreadStatic, so each thread keeps its own saved value; saving twice on
            // one thread before restoring overwrites the first value.
            OriginalDataSource = userInfo.DataSource;
        }

        /// <summary>
        /// 恢复原始数据源
        /// </summary>
        protected void RecoveryOriginalDataSource()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (!userInfo.IsLogin)
            {
                throw new BusinessException("AANoUser");
            }
            userInfo.DataSource = OriginalDataSource;
        }
    }
}
