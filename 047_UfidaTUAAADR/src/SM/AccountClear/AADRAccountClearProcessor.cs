/*
 * Runs the retail basic-archive cleanup that follows an account-set clear, working directly on the
 * target account database instead of going through a service layer. The parameterless
 * AfterClearOperator runs the base step and then ClearBasicInfo. ClearBasicInfo joins the
 * statements from GenerateSql into one batch, runs it in a single transaction, and then calls two
 * services to drop encryption POS records and unregister cloud POS for TargetAccountDB. The
 * overload that takes enum items resets the order sync settings only when a particular item is
 * selected, and then combines that outcome with the base step's result. Errors in these clearing
 * steps are logged and reported as false rather than rethrown.
 */
using System;
using System.Text;
using Ufida.T.DR.Base;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.EAP.CommonInterface.BDOC;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.SMBase;
using Ufida.T.EAP.SMBase.Validator;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM;
using Ufida.T.EAP.Logging;

namespace Ufida.T.UA.AA.DR.SM.AccountClear
{
    /// <summary>
    /// 基础档案账套清理操作器
    /// </summary>
    class AADRAccountClearProcessor : AccountClearBaseOperator
    {
        /// <summary>
        /// A single static logger shared by every instance; both AfterClearOperator overloads write
        /// their error messages to it.
        /// </summary>
        private static ILog log = LogManager.GetLogger("AADRClearOperator");

        public AADRAccountClearProcessor()
            : base()
        {
        }

        public override bool AfterClearOperator()
        {
            // The base result is discarded, so this method's return value reflects only
            // ClearBasicInfo.
            base.AfterClearOperator();
            try
            {
                //26116 平台弹出提示 正在清除账套数据。。。等待很久结果始终无响应
                //目前直接处理各个数据库，不能通过服务层去操作
                ClearBasicInfo();
            }
            catch (Exception ex)
            {
                log.Error("零售档案账套清理后置出错!" + ex.Message + "\r\n" + ex.StackTrace);
                // The service calls in ClearBasicInfo run after the commit, so a false here can
                // also mean the table updates were already saved.
                return false;
            }

            return true;
        }

        public override bool AfterClearOperator(List<EnumItem> enumItemList)
        {
            //只是基础档案账套清理
            bool settingsReset = true;
            // The list must not be null. When no item has Id "1742", settingsReset stays true and
            // only the base result decides the return value.
            if (enumItemList.Exists(w => w.Id == "1742"))
            {

                // This session is opened only inside this branch and is always closed in the
                // finally block, whether or not the reset succeeds.
                var resultDb = DBSessionFactory.getDBSession(TargetAccountDB);
                try
                {
                    LogContext.RetailLog.Warn($@"AADRAccountClearProcessor.AfterClearOperator 基础档案数据清理 清除订单同步设置 恢复到默认值");
                    // Deleting and reinserting the default row share one transaction; on failure
                    // it is rolled back and logged, and the base step still runs.
                    resultDb.beginTransaction();
                    // If both statements succeed, the table ends up with exactly one row holding
                    // these fixed defaults and the current database time.
                    string sql = @"DELETE FROM dbo.RE_OrderSyncSetting;
                            INSERT INTO RE_OrderSyncSetting(OrderSource, Interval, OrderStatus, RefundOrderStatus, IdWarehouse, createdtime)
                            VALUES(N'55935', 51831, 51835, 51837, NULL, dbo.getdate());";
                    resultDb.executeNonQuery(sql);
                    resultDb.commit();
                }
                catch (Exception ex)
                {
                    resultDb.rollback();
                    settingsReset = false;
                    log.Error("清除订单同步设置出错!" + ex.Message + "\r\n" + ex.StackTrace);
                }
                finally
                {
                    resultDb.close();
                }
            }

            // The base step runs even when the reset failed. The result is true only when both the
            // base step and the reset succeed.
            return base.AfterClearOperator(enumItemList) && settingsReset;
        }

        /// <summary>
        /// 清除基础档案数据
        /// </summary>
        private void ClearBasicInfo()
        {
            // Statements are collected first so that all of them go to the database in one call
            // inside one transaction.
            List<string> sql = GenerateSql();
            var resultDb = DBSessionFactory.getDBSession(TargetAccountDB);
            try
            {
                resultDb.beginTransaction();
                StringBuilder sBuild = new StringBuilder();
                for (int i = 0; i < sql.Count; i++)
                {
                    // Each statement gets a trailing ";", so with the three statements from
                    // GenerateSql the batch reads "A;B;C;" and runs in a single executeNonQuery
                    // call.
                    sBuild.Append(sql[i]).Append(";");
                }
                var executeNonQuerySql = sBuild.ToString();
                resultDb.executeNonQuery(executeNonQuerySql);
                resultDb.commit();
            }
            catch (Exception)
            {
                // After a rollback the error is passed on to the caller.
                resultDb.rollback();
                throw;
            }
            finally
            {
                resultDb.close();
            }

            //加密接口对应的数据处理（账套清理）
            //清理Account_Number
            var account = ServiceFactory.getService<IAccount>();
            // The account number is looked up from the database name and passed on as a string.
            // This runs only after the commit has succeeded.
            account.DeleteEncryptionPOSByAccountNum(account.GetAccountNumByDsName(TargetAccountDB).ToString());

            var accountRePosService = ServiceFactory.getService<IStore>();
            accountRePosService.UnregisterCloudPos(TargetAccountDB);
        }

        /// <summary>
        /// 账套清理
        /// </summary>
        /// <returns></returns>
        private List<string> GenerateSql()
        {
            List<string> sql = new List<string>();
            // Marks every store POS as unused and sets its encryption state to the id of the item
            // coded '02' in the enum named 'EncryptionState'. The scalar subquery must return at
            // most one row; if it finds none, the state becomes NULL.
            sql.Add(@"update AA_dr_store_pos set isused=0,encryptionstate=(select EnumItem.id from eap_EnumItem EnumItem left join eap_Enum  Enum on EnumItem.idEnum=Enum.id where EnumItem.Code='02' and Enum.Name='EncryptionState')");//门店收银机
            sql.Add(@"update AA_dr_store set cashshieldnum=0");//门店收银机
            // Removes every POS encryption row, matching the POS reset above.
            sql.Add(@"delete from AA_DR_Store_PosEncryption");//零售收银机

            return sql;
        }
    }
}
