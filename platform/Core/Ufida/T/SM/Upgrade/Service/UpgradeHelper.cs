/*
 * Reads the system version from eap_configPath and writes a new one through a session the caller
 * passes in, so the caller controls that session.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.Upgrade.Service
{
    /// <summary>The system database's version: eap_configPath.SysVersionNo of CALVERIXSystem.</summary>
    public static class UpgradeHelper
    {
        public static TongVersion GetCurrentSysVersion()
        {
            object version = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findValue("select SysVersionNo from eap_configPath");
            // A missing or non-string value becomes null before TongVersion receives it.
            return new TongVersion(version as string);
        }

        public static void UpdateSysVersion(TongVersion version, DBSession session)
        {
            session.executeNonQuery("update eap_configPath set SysVersionNo = @SysVersionNo", new System.Data.SqlClient.SqlParameter("@SysVersionNo", version.ToString()));
        }
    }
}
