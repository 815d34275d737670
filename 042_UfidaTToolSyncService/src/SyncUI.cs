/*
 * Answers account-configuration queries for the sync tool: patch version, account lists,
 * accounting periods, ledger enable dates, precision settings, voucher types and user permission
 * checks. Most methods run raw SQL through DBNewOperate against the current session's account
 * database, while CheckLoginTimeInAccount opens its own session on a named account's database.
 * Text arguments pass through SqlText and year strings through SqlNumber before being formatted
 * into SQL. Multi-statement batches come back as DataSets, with tables in statement order.
 * GetPatchCompileVersion, GetAccountDataTable and CheckLoginTimeInAccount are on
 * SyncServiceHelper's login exemption list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.Interface;
using System.Security;
using Ufida.T.Tool.Sync.Interface;

namespace Ufida.T.Tool.Sync.Service
{
    public class SyncUI 
    {
        /// <summary>
        /// Each SyncUI instance fetches these service references from ServiceFactory once, when it
        /// is constructed.
        /// </summary>
        ILogin ilogin = ServiceFactory.getService<ILogin>();
        protected IPeriodService periodService = ServiceFactory.getService<IPeriodService>();
        protected IHoldFunctionAuthService functionAuthService = ServiceFactory.getService<IHoldFunctionAuthService>();

        /// <summary>
        /// 获取补丁包的版本
        /// </summary>
        /// <returns></returns>
        public string GetPatchCompileVersion()
        {
            return ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo().PatchVersion;
        }

        /// <summary>
        /// 根据登录时间获取会计期间
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetPeriodInfoByLoginTime(string dt)
        {
            // Returns every period whose begin/end range contains the given date string, earliest
            // first; the date is quote-doubled and compared as a SQL literal.
            return DBNewOperate.FindNewTable(string.Format(@"select * from sm_period where '{0}' between begindate and enddate ORDER BY begindate", SqlText(dt)));
        }
        /// <summary>
        /// 获取账套列表
        /// </summary>
        /// <param name="username"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public DataTable GetAccountDataTable(string username, string pwd, string versionNo)
        {
            return ilogin.GetAccountsByUser(username, pwd, versionNo, false, string.Empty, "");
        }

        /// <summary>
        /// 验证账套的登陆时间是否有效
        /// </summary>
        /// <param name="date"></param>
        /// <param name="cAcc_Num"></param>
        /// <returns></returns>
        public bool CheckLoginTimeInAccount(string date, string cAcc_Num)
        {
            if (!string.IsNullOrEmpty(cAcc_Num))
            {
                // GetMidString keeps the part between '[' and ']' as the account number used in
                // the lookup below.
                cAcc_Num = CommonHelper.GetMidString(cAcc_Num, '[', ']');
            }

            var accountRows = SimulateLoginHelper.GetAccountInfo(string.Format("cAcc_Num = '{0}'", SqlText(cAcc_Num)));
            if (accountRows == null || accountRows.Length == 0)
            {
                return false;
            }
            // The period and enable checks run in the named account's own database, chosen by its
            // dsName, not in the session database DBNewOperate uses.
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession(accountRows[0]["dsName"].ToString());
            string sql = @"select *  from sm_period where '{0}' between begindate and enddate ORDER BY begindate";
            DataTable dt = dbSession.findDataTable(string.Format(sql, SqlText(date)));
            if (dt == null)
            {
                return false;
            }
            if (dt.Rows.Count > 0)
            {
                int currentPeriod = Convert.ToInt32(dt.Rows[0]["currentperiod"].ToString()); //现实登录时间在哪个会计期间上 03
                int currentYear = Convert.ToInt32(dt.Rows[0]["currentyear"].ToString());     //现实登录时间在哪个会计年上 2016
                // 查找账套的 最大启用年
                sql = " SELECT Value FROM EAP_AccInformation WHERE SysID='sm' AND name='EnableYear'";
                dt = dbSession.findDataTable(sql);
                int enableYear = Convert.ToInt32(dt.Rows[0]["Value"].ToString());     //账套开始年
                // With EnableYear 2016 and EnablePeriod 3, a date in a 2017 period returns true at
                // once, a date in 2016 period 2 returns false, and one in period 5 returns true; a
                // date with no containing period has already returned false.
                if (currentYear > enableYear)
                {
                    return true; //自动生成未来会计期间。
                }
                sql = "SELECT Value FROM EAP_AccInformation WHERE SysID='sm' AND name='EnablePeriod'";

                dt = dbSession.findDataTable(sql);
                int enablePeriod = Convert.ToInt32(dt.Rows[0]["Value"].ToString());//账套开始期间。   
                if (currentPeriod < enablePeriod)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取账套的总账开账日期，精度，本账套本位币
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public DataSet GetAccountSystemInfo(string year)
        {
            // Four statements give four tables in order: one row if Ledger or StdAccount is
            // enabled (the CheckUseLegerOrProAccount test), the coding-level and trade-kind
            // settings (as AccountLevel), the native currency code, and the MultiAccountingOrgan
            // value.
            return DBNewOperate.FindNewDataSet(string.Format(@" select top 1 1 from eap_accinformation where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount')
            select Name, Value from eap_accinformation where Name in('AccountCodingLevelItemLength','TradeKind') order by Name desc 
            select code from AA_Currency where isNative=1
            select value from EAP_AccInformation where name='MultiAccountingOrgan'
            --select distinct [PeriodDTO].id as ID,[PeriodDTO].[name] as [Name],[PeriodDTO].[currentyear] as [CurrentYear],[PeriodDTO].[FiTerminalState] as [FiTerminalState],[PeriodDTO].[ts] as [Ts],[PeriodDTO].[BizTerminalState] as [BizTerminalState],[PeriodDTO].[begindate] as [BeginDate],[PeriodDTO].[enddate] as [EndDate],[PeriodDTO].[currentperiod] as [CurrentPeriod],[PeriodDTO].[isadjustment] as [IsAdjustment],[PeriodDTO].[code] as [Code]
            --from [SM_Period] [PeriodDTO]
            --where  currentyear={0} order by begindate
             ", SqlNumber(year)));
        }

        /// <summary>
        /// 获取账套的精度等级
        /// </summary>
        /// <returns></returns>
        public DataTable AccountLevel()
        {
            return DBNewOperate.FindNewTable(@"select Name, Value from eap_accinformation where Name in('AccountCodingLevelItemLength','TradeKind') order by Name desc ");
        }
        /// <summary>
        /// 验证账套是否使用总账或产品订阅
        /// </summary>
        /// <returns></returns>
        public bool CheckUseLegerOrProAccount()
        {
            // True when at least one Ledger or StdAccount option with an enable period exists.
            return DBNewOperate.IsTableHasData(@" select top 1 1 from eap_accinformation where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount')");
        }

        /// <summary>
        ///  查询启用的本位币
        /// </summary>
        /// <returns></returns>
        public DataTable GetNowUseCurrency()
        {
            return DBNewOperate.FindNewTable(@"select * from AA_Currency where isNative=1");
        }

        
        public DataSet DocSystemConfigInfo(string year)
        {
            // Returns four tables: the ledger enable period row, the periods of the chosen year
            // from the earliest ledger enable period onward, all periods of that year, and the
            // voucher document types; a year string that does not parse becomes 0.
            return DBNewOperate.FindNewDataSet(string.Format(@"
              --总账的开账日期
                select * from SM_Period 
                where id in(select idEnablePeriod
                from EAP_AccInformation
                where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount'))
              --可用的会计期间  开账年==选择年                    
                select * 
                from SM_Period
                where currentyear={0}
                and currentperiod>=
                (select min(currentperiod) from SM_Period where id in(
                select idEnablePeriod
                from EAP_AccInformation
                where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount')))
              --所有会计期间  开账年<选择年
                select * from SM_Period where currentyear={0}
              --凭证的类别
                select id,code,name,docword from  AA_DocType
                   ", SqlNumber(year)));
        }

        /// <summary>
        /// 查询单据精度
        /// </summary>
        /// <returns></returns>
        public DataSet GetDocConfigInfoByNext(int year)
        {
            string sqlParite = "'QuantityPrecision','PricePrecision','PriceIntegeration'";
            object isMutip = DBNewOperate.FindNewValue("select value from EAP_AccInformation where Name = 'IsMultiCurrency'");
            int isMuti = 0;

            // The value is read as text and parsed; anything other than 1, including text that
            // does not parse, leaves exchange-rate precision out of the first table.
            int.TryParse(isMutip.ToString(), out isMuti);
            if (isMuti==1)
            {
                sqlParite += ",'ExchangeRatePrecision'";
            }

            // Five tables: the precisions, the voucher coding rule, then the same three period
            // tables as DocSystemConfigInfo; year is an int, so it is formatted directly without
            // SqlNumber.
            return DBNewOperate.FindNewDataSet(string.Format(@"
            --数据精度
select Name,Caption,Value from eap_accinformation where Name in("+sqlParite+@")
--凭证编码规则
select * from SM_VoucherType where name='凭证'   
--总账的开账日期
select * from SM_Period 
where id in(select idEnablePeriod
from EAP_AccInformation
where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount'))
--可用的会计期间  开账年==选择年                    
select * 
from SM_Period
where currentyear={0}
and currentperiod>=
(select min(currentperiod) from SM_Period where id in(
select idEnablePeriod
from EAP_AccInformation
where optiontype = 1  and idEnablePeriod is not null and  ( Name='Ledger'  or Name='StdAccount')))
--所有会计期间  开账年<选择年
 select * from SM_Period where currentyear={0}
              ", year));
        }

        /// <summary>
        /// 获取账套的单据精度
        /// </summary>
        /// <returns></returns>
        public DataTable GetAccinformation()
        {

            // Always includes ExchangeRatePrecision, whereas GetDocConfigInfoByNext adds it only
            // for multi-currency accounts.
            return DBNewOperate.FindNewTable(@" select Name,Caption,Value from eap_accinformation where
                      Name in('ExchangeRatePrecision','QuantityPrecision','PricePrecision','PriceIntegeration')
             ");
        }

        /// <summary>
        /// 获取会计期间表
        /// </summary>
        /// <param name="year"></param>
        /// <param name="accName"></param>
        /// <returns></returns>
        public DataTable GetPeriodDataTable(string year, string accName)
        {
            // The lower bound is the smallest current period among all enable periods in
            // EAP_AccInformation, not only the Ledger and StdAccount ones DocSystemConfigInfo
            // uses.
            return DBNewOperate.FindNewTable(string.Format(@" select * from SM_Period  
                      where currentyear={0} and currentperiod>=(select min(currentperiod) from SM_Period where id in (
                     select distinct idEnablePeriod from EAP_AccInformation where idEnablePeriod is not null))
                     
             ", SqlNumber(year)));
        }

        /// <summary>
        /// 查询单据类型
        /// </summary>
        /// <param name="accName"></param>
        /// <returns></returns>
        public DataTable GetDocType(string accName)
        {
            // The argument is overwritten with the session's dsName attribute, and the table is
            // addressed as dsName..AA_DocType in that database.
            accName = (string)Ufida.T.EAP.Aop.Session.SessionManager.getSession().getAttribute("dsName");
            return DBNewOperate.FindNewTable(string.Format(@"select * from  {0}..AA_DocType", accName));
        }


        /// <summary>
        /// 验证用户是否有查询凭证权限
        /// </summary>
        /// <param name="actorid">手机号码|邮箱|用户名</param>
        /// <returns></returns>
        public bool CheckUserCanReadDoc(string actorid)
        {
            string id = string.Empty;
            bool canRead = false;
            // actorid may match the user's name, email or mobile; only the first matching row's id
            // is checked for the Read right on GL0101, and no match returns false.
            DataTable tb = DBNewOperate.FindNewTable(string.Format("select id from eap_user where name='{0}' or email='{0}' or mobile='{0}'",SqlText(actorid)));
            if (tb!=null && tb.Rows.Count>0)
            {
                id = tb.Rows[0]["id"].ToString();
                canRead = functionAuthService.IsHasHoldFunctionAuth(id,"GL0101", "Read");
            }
            return canRead;
        }

        /// <summary>
        /// 验证用户是否有增加凭证权限
        /// </summary>
        /// <param name="actorid"></param>
        /// <returns></returns>
        public bool CheckUserCanAddDoc(string actorid)
        {
            string id = string.Empty;
            bool canAdd = false;
            // Same lookup as CheckUserCanReadDoc, checking the Add right on GL0101 instead.
            DataTable tb = DBNewOperate.FindNewTable(string.Format("select id from eap_user where name='{0}' or email='{0}' or mobile='{0}'", SqlText(actorid)));
            if (tb != null && tb.Rows.Count > 0)
            {
                 id = tb.Rows[0]["id"].ToString();
                canAdd = functionAuthService.IsHasHoldFunctionAuth(id, "GL0101", "Add");
            }
            return canAdd;
        }

        /// <summary>
        /// 获取凭证编码规则
        /// </summary>
        /// <returns></returns>
        public DataTable GetDocNewCodeRegluer()
        {
            return DBNewOperate.FindNewTable("select * from SM_VoucherType where name='凭证'");
        }

        /// <summary>
        /// 获取会计期间列表
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public IList<PeriodDTO> GetPeriodListByYear(int year)
        {
            return periodService.GetPeriodInfoList(year);
        }

        /// <summary>
        /// 查询开启会计期间的月份
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public int GetFristPeriodByYear(int year)
        {
            return periodService.GetEnablePeriod(year);
        }

        /// <summary>
        /// 查询会计期间日期
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public PeriodDTO GetPeriodInfo(int year,int month)
        {
            PeriodDTO pd = new PeriodDTO();
            // The out parameter replaces the PeriodDTO created above, so the method returns
            // whatever object the service assigns.
            periodService.GetPeriodInfo(year, month, out pd);
            return pd;
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a SQL literal: a'b becomes a''b; null stays
            // null, which string.Format renders as empty, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }

        private static int SqlNumber(string value)
        {
            int number;
            // TryParse sets 0 on failure: 2016 stays 2016, while 20x6, an empty string or null
            // give 0, so the query then filters on year 0.
            int.TryParse(value, out number);
            return number;
        }
    }
}
