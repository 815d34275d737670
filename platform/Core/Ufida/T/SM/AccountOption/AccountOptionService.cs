using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.SM.AccountOption
{
    /// <summary>Reads an account option from eap_accInformation of the current account (Value null when it is not set).</summary>
    public class AccountOptionService : IAccountOptionService, Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo
    {
        public AccInformationDTO GetAccountInfo(string name) { return GetAccountInfo(null, name); }

        public AccInformationDTO GetAccountInfo(string sysId, string name)
        {
            object value = DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name=@name", new SqlParameter("@name", name));
            return new AccInformationDTO { SysId = sysId, Name = name, Value = value == null || value is DBNull ? null : value.ToString() };
        }

        public AccInformationDTO GetAccountInfoByName(string dsName, string name)
        {
            object value = GetAccValue(dsName, name);
            return new AccInformationDTO { Name = name, Value = value == null || value is DBNull ? null : value.ToString() };
        }

        public object GetAccValue(string dsName, string name)
        {
            return DBSessionFactory.getDBSession(dsName).findValue("select value from eap_accInformation where name=@name", new SqlParameter("@name", name));
        }

        public void Update(AccInformationDTO dto)
        {
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value=@value where name=@name", new SqlParameter("@value", dto.Value), new SqlParameter("@name", dto.Name));
        }

        object Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo.GetAccountInfo(string sysId, string name) { return GetAccountInfo(sysId, name); }
    }
}
