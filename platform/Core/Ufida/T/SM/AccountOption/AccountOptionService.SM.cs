// Stand-in (037): the members of AccountOptionService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System;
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
    public partial class AccountOptionService
    {
        /// <summary>An option may be changed on the option page when its validators pass the change from its value (to off, or to on), as Update runs them.</summary>
        public bool AccValidat(string name)
        {
            AccInformationDTO info = GetAccountInfo(name);
            info.Value = !string.IsNullOrEmpty(info.Value) && info.Value != "0" ? "0" : "1";
            try
            {
                ValidateChange(info);
                return true;
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException)
            {
                return false;
            }
        }
        public dynamic ClearAccountInfoCache(params object[] args) { return null; }
        /// <summary>The option of the account of data source dsName (its Value empty when not set).</summary>
        public AccInformationDTO FindRowForAdmin(string dsName, string name) { return GetAccountInfoByName(dsName, name); }
        /// <summary>The options' script expressions (EAP_AccInfoExpression), by the name an option gives as its JsExpressionName.</summary>
        public IDictionary<string, string> GetAccInfoJsExpressions() { return DBSessionFactory.getDBSession().findDataTable("select name,expression from EAP_AccInfoExpression").Rows.Cast<System.Data.DataRow>().ToDictionary(r => Convert.ToString(r["name"]), r => Convert.ToString(r["expression"])); }
        public dynamic GetEnterpriseDbUniqueId(params object[] args) { return null; }
        public dynamic GetEnterpriseUniqueId(params object[] args) { return null; }
        public int GetMaxEnablePeriod() { return GetMinEnablePeriod(); }
        /// <summary>The first and last period the account's functions are enabled in: the account's enable period (option EnablePeriod, else 1).</summary>
        public int GetMinEnablePeriod() { object v = GetAccValue(DBSessionFactory.getDBSession().DsName, "EnablePeriod"); return v == null || v is DBNull ? 1 : Convert.ToInt32(v); }
        /// <summary>The option settings the functions bring to a new account (SM_FunctionSetName of CALVERIXCenter), each once.</summary>
        public IList<string> GetSetName(IList<string> functionNames)
        {
            return DBSessionFactory.getDBSession("CALVERIXCenter").findDataTable("select distinct FunctionName,SetName from SM_FunctionSetName").Rows.Cast<System.Data.DataRow>()
                .Where(r => functionNames.Contains(Convert.ToString(r["FunctionName"]))).Select(r => Convert.ToString(r["SetName"])).Distinct().ToList();
        }
        /// <summary>The warning options (named ...Warning...): a Use... one is a switch (bool), the others its days, bounds and times.</summary>
        public IList<AccInformationDTO> GetWarningInfoList() { IList<AccInformationDTO> list = GetAccountInfoList("name like '%Warning%'"); foreach (AccInformationDTO d in list) d.Type = d.Name.StartsWith("Use") ? "bool" : "string"; return list; }
        /// <summary>The sender's mobile order receiving is shown where the account holds its option (IsSenderUseMobileReceive) and shows it.</summary>
        public bool IsShowSenderUseMobileReceive() { AccInformationDTO info = GetAccountInfo("IsSenderUseMobileReceive"); return info.Value != null && info.IsVisible; }
        public dynamic SynCache(params object[] args) { return null; }
        /// <summary>Keeps the value of the current account's option.</summary>
        public void UpdateAccInformation(AccInformationDTO info) { UpdateAccInformation(DBSessionFactory.getDBSession().DsName, info, false); }
        /// <summary>Keeps the value of the option of the data source's account (the option's other columns stay; options are read from the table, no cache to sync).</summary>
        public void UpdateAccInformation(string dsName, AccInformationDTO info, bool syncCache) { UpdateOption(dsName, info.Name, info.Value, "0", info.SysId ?? info.SysID); }
        public dynamic UpdateForCreateAccount(params object[] args) { return null; }
        /// <summary>Keeps the value of an option of the data source's account (eap_accInformation); an option not there yet is added.</summary>
        public void UpdateOption(string dsName, string name, string value, string optionType, string sysId)
        {
            DBSession session = DBSessionFactory.getDBSession(dsName);
            if (session.executeNonQuery("update eap_accInformation set value=@value where name=@name", new SqlParameter("@value", value), new SqlParameter("@name", name)) == 0)
                session.executeNonQuery("insert into eap_accInformation(name,value,SysID,OptionType) values(@name,@value,@sys,@type)", new SqlParameter("@name", name), new SqlParameter("@value", value), new SqlParameter("@sys", sysId), new SqlParameter("@type", optionType));
        }
        /// <summary>The functions' enable periods may all change while no period of the account is closed.</summary>
        public bool CanAllFunctionEnableChange() { return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from SM_Period where FiTerminalState=1 or BizTerminalState=1")) == 0; }
        public dynamic ExcuteOptionsOperatorByFunction(params object[] args) { return null; }
        public dynamic ExcuteOptionsSqlOperationByFunction(params object[] args) { return null; }
        /// <summary>The functions (modules) of the function-enable page, one for each function option.</summary>
        public IList<Ufida.T.SM.FunctionEnable.DTO.FunctionSet> FindFunctionSetList() { return FindList().Select(d => new Ufida.T.SM.FunctionEnable.DTO.FunctionSet { Name = d.Name, Info = d.InfoID, Caption = d.Caption, accInfo = d }).ToList(); }
        /// <summary>The functions of a version of the product (one product here: the same).</summary>
        public IList<Ufida.T.SM.FunctionEnable.DTO.FunctionSet> FindFunctionSetList(Ufida.T.EAP.DataStruct.Context.VersionTypeEnum versionType) { return FindFunctionSetList(); }
        /// <summary>The functions a new account may enable: the function options of the account the user signed in to (once the wizard has made
        /// an account it turns the session to the system data source), each known by its name (the table has no id).</summary>
        public IList<AccInformationDTO> FindListForCreateAccount()
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            Ufida.T.EAP.DataStruct.Context.AccountStruct account = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetAccountByAccNum(user.AccountNum);
            string current = user.DataSource;
            user.DataSource = account == null ? current : account.DsName;
            try { return FindList(); }
            finally { user.DataSource = current; }
        }
        public dynamic FunctionValidator(params object[] args) { return null; }
        public dynamic GetDataStatus(params object[] args) { return null; }
        public dynamic GetStdIERPPreFunction(params object[] args) { return null; }
        /// <summary>A function of the account is enabled from a period of the year.</summary>
        public bool HasFunctionRef(int year) { return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from eap_accInformation a join SM_Period p on p.id=a.idEnablePeriod where a.OptionType=1 and p.currentyear=@y", new SqlParameter("@y", year))) > 0; }
        /// <summary>A function (module) is enabled when its option is set and not "0".</summary>
        public bool IsEnable(string functionName) { string value = GetAccountInfo(null, functionName).Value; return !string.IsNullOrEmpty(value) && value != "0"; }
        /// <summary>Switches the account's functions (data source dsName) on or off: an Update of each, with a function's states.</summary>
        public void UpdateFunctions(string dsName, IList<AccInformationDTO> infos)
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            string current = user.DataSource;
            user.DataSource = dsName;
            try { foreach (AccInformationDTO info in infos) Update(info); }
            finally { user.DataSource = current; }
        }
        public dynamic BaseInfoOperators(params object[] args) { return null; }
        public bool HasInventoryClassified { get { return "1".Equals(Convert.ToString(DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name=@name", new SqlParameter("@name", "HasInventoryClassified")))); } }
        /// <summary>The account options the condition (the caller's SQL) selects, with what the option page shows of each: its kind, section, place,
        /// the versions it is shown in, its enumerations and view; an option is shown and changeable unless its row says not (isvisible, isenable 0).</summary>
        public IList<AccInformationDTO> GetAccountInfoList(string where)
        {
            List<AccInformationDTO> list = new List<AccInformationDTO>();
            foreach (System.Data.DataRow dr in DBSessionFactory.getDBSession().findDataTable("select * from eap_accInformation where " + where).Rows)
                list.Add(new AccInformationDTO { Name = Convert.ToString(dr["name"]), Value = Convert.ToString(dr["value"]), SysId = Convert.ToString(dr["SysID"]), Caption = Convert.ToString(dr["Caption"]), idEnablePeriod = Convert.ToString(dr["idEnablePeriod"]),
                    OptionType = dr["OptionType"] is DBNull ? 0 : Convert.ToInt32(dr["OptionType"]), IsVisible = Convert.ToString(dr["isvisible"]) != "0", IsEnable = Convert.ToString(dr["isenable"]) != "0",
                    ParentName = dr["ParentName"] as string, ShowIndex = dr["ShowIndex"] is DBNull ? null : Convert.ToInt32(dr["ShowIndex"]), AllowVersions = dr["AllowVersions"] as string, EnumNames = dr["EnumNames"] as string,
                    Default = dr["Default"] as string, ClassName = dr["ClassName"] as string, Component = dr["Component"] as string, Description = dr["Description"] as string, JsExpressionName = dr["JsExpressionName"] as string });
            return list;
        }
        /// <summary>The function-enable items: the function options (OptionType 1), shown and changeable, each with the period it is enabled from.</summary>
        public IList<AccInformationDTO> FindList() { IList<AccInformationDTO> list = GetAccountInfoList("OptionType=1"); foreach (AccInformationDTO d in list) { d.InfoID = d.Name; d.IsVisible = d.IsEnable = true; d.EnablePeriod = EnablePeriodOf(d); } return list; }
        /// <summary>The SM_Period the function is enabled from (its idEnablePeriod), null when it names none.</summary>
        private static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO EnablePeriodOf(AccInformationDTO d) { return d.idEnablePeriod.ToString() == string.Empty ? null : new Ufida.T.SM.PeriodSetting.Service.PeriodService().FindDTOByID(d.idEnablePeriod); }
    }
}
