/*
 * Common base for per-module data exchange processors that point the logged-in user's data source
 * at another account database. SaveOriginalDataSource, AlterDataSource and
 * RecoveryOriginalDataSource each require a logged-in user and work on UserInfo.DataSource. The
 * save step stores the current name in a thread-static field, and the recovery step writes that
 * field back, so save must come before recovery on the same thread. Validate runs save, alter and
 * recover in that order and returns true. CopyData returns null here and is overridden by the
 * module processors.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange
{
    /// <summary>
    /// 多账套交换/比较的基类.负责完成共有的操作
    /// {在目标数据库上执行}
    /// </summary>
    public class BaseDataExchange : Facade.IDataExchange
    {
        #region IDataExchange 成员

        /// <summary>
        /// 进行数据交换的之前的处理
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="targetAccoutDBInfo"></param>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public virtual bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo, string voucherName)
        {
            //保存当前DB的名字 
            SaveOriginalDataSource();

            //替换当前DB的名字
            AlterDataSource(srcAccoutDBInfo);

            //恢复当前DB的名字
            RecoveryOriginalDataSource();
            return true;
        }
        /// <summary>
        /// 类型1/2交换
        /// </summary>
        /// <param name="targetAccoutDBInfo"></param>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="voucherName"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public virtual OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, Dictionary<string, object> options)
        {
            // The base returns null; the module processors override this method.
            return null;
        }
        protected void AlterDataSource(DBInfo dbInfo)
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = EAP.DataStruct.Context.TPContext.Current.User as EAP.DataStruct.Context.UserInfo;

            // Throws a BusinessException with the AANoUser key when the current user is not logged
            // in, before the data source is touched.
            if (!user.IsLogin)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("AANoUser");
            }

            user.DataSource = dbInfo.DataSource;
        }
        /// <summary>
        /// 原始数据库名
        /// </summary>
        [System.ThreadStatic]
        public static string OriginalDataSource = string.Empty;
        /// <summary>
        /// The value goes into OriginalDataSource, which is thread-static, so each thread keeps its
        /// own copy. A later save on the same thread overwrites it.
        /// </summary>
        protected void SaveOriginalDataSource()
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = EAP.DataStruct.Context.TPContext.Current.User as EAP.DataStruct.Context.UserInfo;
            if (!user.IsLogin)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("AANoUser");
            }
            OriginalDataSource = user.DataSource;
        }
        protected void RecoveryOriginalDataSource()
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = EAP.DataStruct.Context.TPContext.Current.User as EAP.DataStruct.Context.UserInfo;

            if (!user.IsLogin)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("AANoUser");
            }

            // Writes back the name last saved on this thread, undoing AlterDataSource.
            user.DataSource = OriginalDataSource;
        }
        #endregion
    }
}
