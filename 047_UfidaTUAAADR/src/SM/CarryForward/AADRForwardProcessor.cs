/*
 * Carries retail member, store and service-project data from the source account database into the
 * next period's target database. CarryForward builds one SQL batch that, for each listed table
 * present in the target, empties it and refills it from the source, and runs that batch in one
 * transaction. It then recomputes member opening balances through AADRCarryForwardForMember,
 * resets store POS state, and deletes the source account's encryption POS records through
 * IAccount. Each of these later steps uses its own session, so a failure there leaves the copied
 * tables committed. Validate always returns true, and SetCarryForwardState and
 * RegulateAfterCarryForward do nothing.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.BAP.Base.CarryForward.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.UA.AA.DR.SM.CarryForward
{
    public class AADRForwardProcessor :  IBizCarryForward ,IRegulateAfterCarryForward 
    {
        public void SetCarryForwardState(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {

        }

        /// <summary>
        /// 【期间结转】业务结转
        /// </summary>
        /// <param name="srcAccoutDBInfo">当前账套数据库信息</param>
        /// <param name="carryingPeriodDTO">当前账套期间</param>
        /// <param name="targerAccountDBInfo">结转后账套数据库信息</param>
        /// <param name="comingPeriodDTO">结转后账套期间</param>
        /// <param name="state">当前正在结转的业务类型</param>
        public void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, out string state)
        {
            // Set before any work; as an out argument, the caller's variable keeps this value even
            // if a later step throws.
            state = "AADRForwarding";
            string[] tableNames = GetAADRTableNames();
            string firstDbname = srcAccoutDBInfo.DbInstance;
            string secondDbname = targerAccountDBInfo.DbInstance;

            StringBuilder strBuilder = new StringBuilder();
            foreach ( string tablename in tableNames )
            {
                // object_id resolves the bare name in the database the executing session is
                // connected to, here the target data source; a missing table skips its whole
                // block.
                strBuilder.Append( " if exists (select 1 from  sysobjects where  id = object_id('" + tablename + "') and   type = 'U') begin \r\n" );
                // Columns come from the target table and are used on both sides of the INSERT ...
                // SELECT, so the source table must have every one of them.
                string columNames = AADRCarryForwardUtil.GetTableColumns(tablename, targerAccountDBInfo.DataSource);
                bool isIdentity = AADRCarryForwardUtil.IsIdentity(tablename, targerAccountDBInfo.DataSource);
                // Deleting first makes a rerun replace the target rows instead of adding
                // duplicates.
                strBuilder.Append("delete from " + secondDbname + ".dbo." + tablename + ";");
                if (isIdentity)
                {
                    // Needed so the copied identity values can be inserted explicitly; it is
                    // switched off again after the insert.
                    strBuilder.Append(" SET IDENTITY_INSERT [" + tablename + "] ON;");
                }
                strBuilder.Append("INSERT INTO " + secondDbname + ".dbo." + tablename)
                                 .Append("(")
                                 .Append(columNames)
                                 .Append(")")
                                 .Append(" SELECT ")
                                 .Append(columNames)
                                 .Append(" FROM ")
                                 .Append(firstDbname + ".dbo." + tablename + " where ")
                                 .Append(AADRCarryForwardUtil.GetWhereSql(srcAccoutDBInfo, tablename, comingPeriodDTO));
                if (isIdentity)
                {
                    strBuilder.Append(" SET IDENTITY_INSERT [" + tablename + "] OFF;");
                }
                

                strBuilder.Append("\r\n End\r\n");
            }

            DBSession session = DBSessionFactory.getUserCtrlTranSession(targerAccountDBInfo.DataSource);
            // 30 minutes here, against 24 hours in the member carry-forward sessions.
            session.Command.CommandTimeout = 30 * 60;
            try
            {
                session.beginTransaction();
                session.executeNonQuery(strBuilder.ToString());
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }

            AADRCarryForwardForMember oMemberCarryForward = new AADRCarryForwardForMember();
            // Recomputes opening integral, consumption and storage for target members whose
            // memberstate isn't '1635'; the condition is appended to a column reference on
            // AA_DR_MemberNew.
            oMemberCarryForward.CarryForwardConsume(targerAccountDBInfo.DataSource, firstDbname, secondDbname, comingPeriodDTO, "memberstate<>'1635'");

            //更新初始化门店资料
            this.UpdateStoreDetails(targerAccountDBInfo.DataSource);

            //调用IService清除加密POS
            IAccount oIService = ServiceFactory.getService<IAccount>();
            int accountNum;
            {
                // The source database instance name is used as the data source name for the
                // lookup.
                accountNum = oIService.GetAccountNumByDsName(firstDbname);
                oIService.DeleteEncryptionPOSByAccountNum(accountNum.ToString());
            }
        }


        public bool Validate(DBInfo accoutDBInfo, PeriodDTO periodDTO)
        {
            return true;
        }


        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
        }


        /// <summary>
        /// 获取零售模块需要进行数据结转的表名
        /// </summary>
        /// <returns></returns>
        private string[] GetAADRTableNames()
        {
            // A table missing from the target only skips its SQL block; GetTableColumns and
            // IsIdentity are still called for every name here.
            return new string[]
            {
                //会员模块
                "AA_DR_MemberNew" ,"AA_DR_Member_Storage" ,"AA_DR_Member_Integral" ,"AA_DR_Member_Consum"
                ,"ME_MemberUpgradeSetting"
                ,"AA_DR_MemberType" ,"AA_DR_MemberType_Discount"
                 ,"AA_DR_MemberType_Integral","AA_DR_MemberType_IntegralDouble"
                 ,"AA_DR_MemberType_StorageRule","AA_DR_MemberType_IntegralForStorageRule"
                 ,"ME_Recommend_InventoryBuyInfo"
                 ,"ME_Recommend_InventoryNumberForInventoryClass"
                 ,"ME_Recommend_LastBuyPrice"
                 ,"ME_Recommend_OftenBuyInventory"
                 ,"ME_Recommend_OftenBuyRelationInventory"
                 ,"AA_DR_Member_Snap",//会员资料快照

                //门店信息
                "AA_DR_Store","AA_DR_Store_POS","AA_DR_Store_Equipment","aa_dr_store_pos_hardwaresetting",
                "AA_DR_Store_SettleStyle","AA_DR_Store_StorageSettleStyle","AA_DR_Store_Shift","AA_DR_Store_Round",
                "AA_DR_PriceBal","AA_DR_PriceBal_Inventory","AA_DR_PriceBal_InventoryClass",
                "DR_Token",

                //项目储值模块数据
                "ME_MemberProjectStorage_TimesCardOpen","ME_MemberProjectStorage_TimesCard","ME_MemberProjectStorage_TimesCardDetail"
                ,"AA_ServiceProject","AA_ServiceProjectPackage", "AA_ServiceProjectPackage_b"
                ,"ME_ProjectStorage","ME_ProjectStorage_MutiSettle","ME_ProjectStorage_Project","ME_ProjectStorage_Logs"
            };
        }

        /// <summary>
        /// 更新门店资料
        /// </summary>
        private void UpdateStoreDetails(string dataSource)
        {
            // Runs in the target database: every POS becomes unused with the EncryptionState enum
            // item coded '02', and every store's cashshieldnum is reset to 0. If no enum item
            // matches, encryptionstate becomes NULL.
            string sql = "update AA_DR_Store_POS set isused=0,encryptionstate=(select EnumItem.id from eap_EnumItem EnumItem left join eap_Enum  Enum on EnumItem.idEnum=Enum.id where EnumItem.Code='02' and Enum.Name='EncryptionState');" +
                "update AA_DR_Store set cashshieldnum=0";

            DBSession session = DBSessionFactory.getUserCtrlTranSession(dataSource);
            try
            {
                session.beginTransaction();
                session.executeNonQuery(sql);
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }

    }
}
