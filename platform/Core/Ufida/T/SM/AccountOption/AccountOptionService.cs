using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;

namespace Ufida.T.SM.AccountOption
{
    /// <summary>
    /// Account options of the current account (eap_accInformation; Value null when not set). A change runs the validators bound to the
    /// option (BeforeModify, a function's Added / EnableFunction or Del; a refusal throws), writes the value, then runs its operators
    /// (Modify, a function's EnableFunction or Del): see AccountOptionDispatcher.
    /// </summary>
    public partial class AccountOptionService : IAccountOptionService, IFunctionEnable, Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo
    {
        public AccInformationDTO GetAccountInfo(string name) { return GetAccountInfo(null, name); }

        public AccInformationDTO GetAccountInfo(string sysId, string name)
        {
            // a purchased-app flag (SysID APP) is read from an APP row only; other options from the row of the name (of that SysID or none)
            System.Data.DataRow row = DBSessionFactory.getDBSession().findDataTable("select value,idEnablePeriod,type,isvisible from eap_accInformation where name=@name and (@sys is null or SysID=@sys or (SysID is null and @sys<>'APP'))",
                new SqlParameter("@name", name), new SqlParameter("@sys", string.IsNullOrEmpty(sysId) ? null : sysId)).Rows.Cast<System.Data.DataRow>().FirstOrDefault();
            object value = row == null ? null : row["value"];
            // an option the account holds is shown unless its row says not (isvisible 0)
            return new AccInformationDTO { SysId = sysId, Name = name, Value = value == null || value is DBNull ? null : value.ToString(), idEnablePeriod = row == null ? string.Empty : Convert.ToString(row["idEnablePeriod"]),
                Type = row == null ? null : Convert.ToString(row["type"]), IsVisible = row != null && Convert.ToString(row["isvisible"]) != "0" };
        }

        /// <summary>A function (module) is enabled when its option is set and not "0": idEnablePeriod holds the SM_Period it is enabled from
        /// (one enabled without a period: the value), else ""; an enabled one's EnablePeriod is that period, else the first period of the login year (the period service's).</summary>
        AccInformationDTO IFunctionEnable.GetAccountInfo(string sysId, string functionCode)
        {
            AccInformationDTO dto = GetAccountInfo(sysId, functionCode);
            Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period = EnablePeriodOf(dto);
            dto.idEnablePeriod = dto.Value == null || dto.Value == "0" ? string.Empty : period == null ? dto.Value : dto.idEnablePeriod;
            if (!dto.idEnablePeriod.Equals(string.Empty)) dto.EnablePeriod = period ?? GetFirstPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO;
            return dto;
        }

        public AccInformationDTO GetAccountInfoByName(string dsName, string name)
        {
            object value = Session(dsName).findValue("select value from eap_accInformation where name=@name", new SqlParameter("@name", name));
            return new AccInformationDTO { Name = name, Value = value == null || value is DBNull ? string.Empty : value.ToString() };
        }

        /// <summary>The option's stored value; a module switch (OptionType 1, e.g. StdAccount) as a bool: set and not "0".</summary>
        public object GetAccValue(string dsName, string name)
        {
            System.Data.DataRow row = Session(dsName).findDataTable("select value,OptionType from eap_accInformation where name=@name", new SqlParameter("@name", name)).Rows.Cast<System.Data.DataRow>().FirstOrDefault();
            if (row == null) return null;
            string value = Convert.ToString(row["value"]);
            return Convert.ToString(row["OptionType"]) == "1" ? (value != string.Empty && value != "0") : row["value"];
        }

        /// <summary>The account of data source dsName; none named (null or ""): the signed-in user's.</summary>
        private static DBSession Session(string dsName)
        {
            return string.IsNullOrEmpty(dsName) ? DBSessionFactory.getDBSession() : DBSessionFactory.getDBSession(dsName);
        }

        /// <summary>A function (OptionType 1) switched on is Added / EnableFunction to its validators, switched off Del; an option is BeforeModify, switched off also Close.
        /// Answers whether accInfo is a function.</summary>
        bool ValidateChange(AccInformationDTO accInfo)
        {
            bool function = Convert.ToString(DBSessionFactory.getDBSession().findValue("select OptionType from eap_accInformation where name=@name", new SqlParameter("@name", accInfo.Name))) == "1";
            bool on = !string.IsNullOrEmpty(accInfo.Value) && accInfo.Value != "0";
            foreach (DataStatus status in !function ? (on ? new[] { DataStatus.BeforeModify } : new[] { DataStatus.BeforeModify, DataStatus.Close }) : on ? new[] { DataStatus.Added, DataStatus.EnableFunction } : new[] { DataStatus.Del })
                AccountOptionDispatcher.Validate(accInfo, status);
            return function;
        }

        public bool Update(AccInformationDTO accInfo)
        {
            DBSession session = DBSessionFactory.getDBSession();
            bool function = ValidateChange(accInfo);
            bool on = !string.IsNullOrEmpty(accInfo.Value) && accInfo.Value != "0";
            // the value and what the operators write are one transaction: an operator's refusal keeps neither
            session.beginTransaction();
            try
            {
                // a function keeps the period it is enabled from with its value (an empty one stays empty: NULL)
                string period = Convert.ToString(accInfo.idEnablePeriod);
                if (session.executeNonQuery("update eap_accInformation set value=@value" + (function ? ",idEnablePeriod=@period" : "") + " where name=@name", new SqlParameter("@value", accInfo.Value), new SqlParameter("@period", period == string.Empty ? DBNull.Value : period), new SqlParameter("@name", accInfo.Name)) == 0)
                    session.executeNonQuery("insert into eap_accInformation(name,value,SysID) values(@name,@value,@sys)", new SqlParameter("@value", accInfo.Value), new SqlParameter("@name", accInfo.Name), new SqlParameter("@sys", accInfo.SysId));
                AccountOptionDispatcher.Operate(accInfo, !function ? DataStatus.Modify : on ? DataStatus.EnableFunction : DataStatus.Del);
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            return true;
        }

        AccountInfoDTO Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo.GetAccountInfo(string sysId, string name) { return GetAccountInfo(sysId, name); }

        /// <summary>The first period of the login year (the period service's).</summary>
        public object GetFirstPeriodInfo()
        {
            return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.PeriodSetting.Interface.IPeriodService>().GetFirstPeriodInfo(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.AccountantYear);
        }

        /// <summary>A precision option: the option's value as a number of decimal places (0 when not set).</summary>
        public int GetQuantityDecimalDigits(string name) { return GetDigits(name); }
        public int GetPriceDecimalDigits(string name) { return GetDigits(name); }
        public int GetInvoiceDecimalDigits(string name) { return GetDigits(name); }
        public int GetExcRateDecimalDigits(string name) { return GetDigits(name); }
        public int GetConRateDecimalDigits(string name) { return GetDigits(name); }

        private int GetDigits(string name)
        {
            int digits;
            int.TryParse(GetAccountInfo(null, name).Value, out digits);
            return digits;
        }

        /// <summary>选项页保存：值改变了的选项逐项 Update</summary>
        public AccInformationUpdateResult Update(List<AccInformationView> views)
        {
            var result = new AccInformationUpdateResult();
            foreach (AccInformationView view in views.Where(v => GetAccountInfo(v.Name).Value != v.Value))
            {
                var accInfo = new AccInformationDTO { Name = view.Name, Value = view.Value };
                Update(accInfo);
                result.UpdatedAccInfos.Add(accInfo);
            }
            result.Success = true;
            return result;
        }

        /// <summary>选项页的中间件：类名为 [模块前缀 AADR、PR、LM] + 选项名 [+ HasRecord] [+ Middleware] 的 IGetAccMiddleware</summary>
        public Action<GetAccMiddlewareContext> GetMiddlewareInvork(string name)
        {
            IGetAccMiddleware m = Plugins.Of<IGetAccMiddleware>().FirstOrDefault(p => Regex.IsMatch(p.GetType().Name, "^(AADR|PR|LM)?" + Regex.Escape(name) + "(HasRecord)?(Middleware)?$"));
            return m == null ? null : (Action<GetAccMiddlewareContext>)m.Invork;
        }
    }

    public class AccInformationUpdateResult
    {
        public bool Success { get; set; }
        public List<AccInformationDTO> UpdatedAccInfos { get; set; } = new List<AccInformationDTO>();
    }
}
