/*
 * Reads and writes product version information. GetCurrentSysVersion queries the eap_configPath
 * row through an outer-datasource service for the given DBInfo and builds a TongVersion,
 * preferring the version embedded in ServiceId. The other methods delegate to UpgradeHelper or
 * BuildInfoService, or query sm_upgrade over their own session, which they always close.
 */
using System;



using Ufida.T.EAP.Logging;

using System.Data;

using Ufida.T.EAP.Interface;

using Ufida.T.EAP.AopBase.Aop;

using Ufida.T.SM.AccountInfo.DTO;

using Ufida.T.EAP.Aop.Encrypt;

using Ufida.T.SM.Service;



namespace Ufida.T.Tool.SM.DBConfig

{
    public static class VersiongOperation
    {

        private static ILog logService = LogManager.GetLogger("VersiongOperation");

        /// <summary>

        /// Tong Version

        /// </summary>

        public static TongVersion GetCurrentSysVersion(DBInfo dbInfo)
        {

            // Only the first row returned for this fixed id is used.
            string sqlSelect = "select SysVersionNo,ServiceId from eap_configPath where id=N'79CB164E-C269-4B14-9C82-04A610B0DF6E' ";
            TongVersion retVersion = default(TongVersion);

            IOuterDatasourceManageService ods = new OuterDatasourceManageService();
            try
            {

                string sysVersionNo = string.Empty;
                string serviceId = string.Empty;
                string hiddenVersionNo = string.Empty;


                // When no row comes back, both values stay empty, and the result is built from an
                // empty string.
                DataTable dt = ods.GetTable(sqlSelect, dbInfo);
                if (dt != null && dt.Rows.Count > 0)
                {
                    sysVersionNo = dt.Rows[0]["SysVersionNo"].ToString();
                    serviceId = dt.Rows[0]["ServiceId"].ToString();
                    try
                    {
                        logService.Warn("GetCurrentSysVersion数据库查询SysVersionNo:" + sysVersionNo);
                        logService.Warn("GetCurrentSysVersion数据库查询ServiceId:" + sysVersionNo);

                    }
                    catch (Exception ex1)
                    {

                        logService.Warn("GetCurrentSysVersion数据库查询日志异常1", ex1);
                    }
                }
                else
                {
                    try
                    {

                        logService.Warn("GetCurrentSysVersion数据库查询没有内容");
                    }
                    catch (Exception ex2)
                    {

                        logService.Warn("GetCurrentSysVersion数据库查询日志异常2", ex2);
                    }
                }

                try
                {
                    // ServiceId is Base64-decoded and the text before the first ';' is taken as
                    // the version; for example, decoded "12.3;x" gives "12.3". A missing ';', a
                    // ';' at position 0, or a decode error leaves it empty.
                    hiddenVersionNo =EncryptUtils.DecodeBase64(serviceId);
                    int fIndex = hiddenVersionNo.IndexOf(";");
                    if (fIndex > 0)
                    {
                        hiddenVersionNo = hiddenVersionNo.Substring(0, fIndex);
                    }
                    else
                    {
                        hiddenVersionNo = string.Empty;
                    }

                }
                catch (Exception ex)
                {
                    logService.Error(ex.Message);
                }

                if (string.IsNullOrEmpty(hiddenVersionNo))
                {

                    logService.Warn(" there is not hiddenVersionNo ");
                    // Falls back to the plain SysVersionNo column when ServiceId yields no
                    // version.
                    hiddenVersionNo = sysVersionNo;

                }

                retVersion = new TongVersion(hiddenVersionNo);


            }
            catch(Exception ex)
            {

                // Any error in the query or in building TongVersion is logged with its stack trace
                // and rethrown to the caller.
                logService.Error(ex.Message);
                logService.Error(ex.StackTrace);
                throw;
            }
            return retVersion;

        }



        public static string GetDBServerVersion()
        {

            return  Ufida.T.SM.Upgrade.Service.UpgradeHelper.GetCurrentSysVersion().ToString();






        }

        /// <summary>
        /// Writes the given version through UpgradeHelper.UpdateSysVersion on a CALVERIXSystem
        /// session, which is closed whether or not the update throws.
        /// </summary>
        public static void SetSysDBServerVersion(string versionNo)
        {

            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");

            try
            {

                Ufida.T.SM.Upgrade.Service.UpgradeHelper.UpdateSysVersion(new Ufida.T.SM.AccountInfo.DTO.TongVersion(versionNo), session);

            }

            catch (Exception ex)
            {

                throw ex;

            }

            finally
            {

                session.close();

            }






        }

        /// <summary>
        /// Runs a delete on sm_upgrade for the escaped version through findValue. It returns true
        /// when findValue gives null; otherwise it returns whether the scalar converts to a
        /// positive number. On error it rolls back the session and rethrows.
        /// </summary>
        public static bool ClearVersionNo(string versionNo)
        {

            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            string sql = "delete from sm_upgrade where Version = '" + (versionNo ?? string.Empty).Replace("'", "''") + "'";

            try
            {

                object countObj = session.findValue(sql);
                if (countObj != null)
                {
                    int counts = Convert.ToInt32(countObj);
                    return counts > 0 ? true : false;
                }


            }
            catch (Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }

            return true;
        }



        /// <summary>
        /// Counts sm_upgrade rows for the escaped version; a count of 0 gives false and 2 gives
        /// true. A null scalar also returns true. On error it rolls back and rethrows, and the
        /// session is closed in every case.
        /// </summary>
        public static bool HasVersionNo(string versionNo)
        {

            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            string sql = "Select count(*) from sm_upgrade where Version = '" + (versionNo ?? string.Empty).Replace("'", "''") + "'";

            try
            {

                object countObj = session.findValue(sql);
                if (countObj != null)
                {
                    int counts = Convert.ToInt32(countObj);
                    return counts > 0 ? true : false;
                }


            }
            catch (Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }

            return true;


        }

        #region version hid

        /// <summary>
        /// Each call creates a new BuildInfoService and reads the current product's version type
        /// from its patch build info.
        /// </summary>
        public static  Ufida.T.EAP.DataStruct.Context.VersionTypeEnum GetVersionType() {
            return new BuildInfoService().GetPatchBuildInfo().CurrentProduct.VersionType;
        }


        public static string GetProductPatchVersion() { 
            return new BuildInfoService().GetPatchBuildInfo().PatchVersion;
        }
        #endregion


    }

}
