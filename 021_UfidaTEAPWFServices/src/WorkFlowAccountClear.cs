/*
 * Hooks into account clearing. After the base AfterClearOperator runs, it checks whether the
 * cleared items include the enum item with Id 1742. If so, it switches workflow approval off for
 * every voucher type in the target account database. The update runs inside one transaction on a
 * session from DBSessionFactory, and any exception while scanning or updating becomes a false
 * return.
 */
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.DataStruct.Context;
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using System.Text;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.EAP.WF.Services
{
    class WorkFlowAccountClear : AccountClearBaseOperator
    {
        public override bool AfterClearOperator(List<EnumItem> enumItemList)
        {
            // The base call sits outside the try, so an exception from it propagates instead of
            // producing false.
            base.AfterClearOperator(enumItemList);
            try
            {
                //清完”单据审批的基础信息“后，清空【启用工作流审批】参数设置
                bool isBasicInfoClear = false;
                foreach (EnumItem enumitem in enumItemList)
                {
                    // Matching stops at the first item with this Id; an empty list leaves the
                    // settings untouched and returns true.
                    if (enumitem.Id == "1742")
                    {
                        isBasicInfoClear = true;
                        break;
                    }
                }
                if (isBasicInfoClear)
                {
                    ClearBasicInfo();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 清空
        /// </summary>
        private void ClearBasicInfo()
        {
            List<string> sqlList = GenerateSql();

            Ufida.T.EAP.Dal.DBSession dBSession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession(TargetAccountDB);

            try
            {
                dBSession.beginTransaction();
                StringBuilder buider=new StringBuilder();
                for (int i = 0; i < sqlList.Count; i++)
                {
                    // Statements are joined with semicolons and sent as one batch, so adding
                    // statements to GenerateSql needs no change here.
                    buider.Append(sqlList[i]).Append(";");
                }

                dBSession.executeNonQuery(buider.ToString());
                dBSession.commit();
            }
            catch (Exception)
            {
                // A failed update is rolled back and rethrown, so AfterClearOperator returns
                // false.
                dBSession.rollback();
                throw;
            }
            finally
            {
                // The session is closed after a commit and after a rollback alike.
                dBSession.close();
            }
        }

        private List<string> GenerateSql()
        {           
            return new List<string>() { "update SM_VoucherType set IsNeedWorkFlow=0 where IsNeedWorkFlow=1" };
        }
    }
}
