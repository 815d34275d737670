/*
 * Records, runs and reports period carry-forwards between accounts, keeping every record in
 * SM_CarryForward of the system data source. SaveCarryForward inserts a record and, for an
 * immediate one, calls Run at once; RecoverFailedAccount calls Run again for a failed record. Run
 * moves the record to running and then to done or failed through Set. For the length of the run it
 * points the signed-in user's data source at the source account. All reads go through Find.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Lanmeria.TP.EAP.Cloud.DTO;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.CarryForward.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.SM.CarryForward
{
    /// <summary>
    /// 期间结转：记录在系统库的 SM_CarryForward（状态 2 等待、3 结转中、0 完成、1 失败、4 取消）。立即结转（carryforwardtype 0）保存时就结转：
    /// 源账套（accnum）的结转期间（sourcePeriod）到目标账套（newaccnum）的下一期间，由各模块的结转处理（插件，CarryForwardDispatcher）完成；
    /// 预约结转等它的时段（这里没有按时段启动的调度）。
    /// </summary>
    public class CarryForwardService : ICarryForward
    {
        static readonly ILog log = LogManager.GetLogger("CloudCarryForward.log");
        /// <summary>
        /// Find selects these columns and maps them by name, so a column added to the table needs
        /// adding both here and in that mapping.
        /// </summary>
        const string Columns = "id,accnum,accname,newaccnum,newaccname,sourcePeriod,carryforwardtype,orderStartTime,orderEndTime,applytime,starttime,endtime,status,progress,message,username";

        /// <summary>
        /// Records live in the system data source, not in either account's own database.
        /// </summary>
        static DBSession Session() { return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource); }

        /// <summary>
        /// Times are stored as text in yyyy-MM-dd HH:mm:ss form; a null time stays null.
        /// </summary>
        static string Time(object value) { return value == null ? null : Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss"); }

        /// <summary>账套有等待或正在结转的记录时不能再结转</summary>
        public string CheckCarryForward(int caccNum)
        {
            return Convert.ToInt32(Session().findValue("select count(*) from SM_CarryForward where accnum=@accnum and status in (2,3)", new SqlParameter("@accnum", caccNum))) > 0
                ? "账套" + caccNum + "已有未完成的期间结转！" : string.Empty;
        }

        public string CheckSave(CarryForwardDTO carryForward)
        {
            // Only the source account is checked; a target account that is already busy is not
            // checked.
            return CheckCarryForward(Convert.ToInt32(carryForward.accnum));
        }

        public void SaveCarryForward(CarryForwardDTO carryForward)
        {
            IAccount accounts = ServiceFactory.getService<IAccount>();
            // Account names are copied into the record at save time. An unknown account number
            // stores a null name instead of failing.
            AccountStruct source = accounts.GetAccountByAccNum(Convert.ToString(carryForward.accnum)), target = accounts.GetAccountByAccNum(Convert.ToString(carryForward.newaccnum));
            // The statement ends by selecting the new row's id, which Run needs in order to find
            // and update the record.
            object id = Session().findValue("insert into SM_CarryForward(accnum,accname,newaccnum,newaccname,sourcePeriod,carryforwardtype,orderStartTime,orderEndTime,applytime,starttime,endtime,status,progress,message,username)"
                + " values(@accnum,@accname,@newaccnum,@newaccname,@sourcePeriod,@type,@orderStartTime,@orderEndTime,@applytime,@starttime,@endtime,@status,@progress,@message,@username); select last_insert_rowid()",
                new SqlParameter("@accnum", Convert.ToInt32(carryForward.accnum)), new SqlParameter("@accname", source == null ? null : source.AccountName),
                new SqlParameter("@newaccnum", Convert.ToString(carryForward.newaccnum)), new SqlParameter("@newaccname", target == null ? null : target.AccountName),
                new SqlParameter("@sourcePeriod", Convert.ToString(carryForward.sourcePeriod)), new SqlParameter("@type", Convert.ToInt32(carryForward.carryforwardtype)),
                new SqlParameter("@orderStartTime", Time(carryForward.orderStartTime)), new SqlParameter("@orderEndTime", Time(carryForward.orderEndTime)),
                new SqlParameter("@applytime", Time(carryForward.applytime)), new SqlParameter("@starttime", Time(carryForward.starttime)), new SqlParameter("@endtime", Time(carryForward.endtime)),
                new SqlParameter("@status", Convert.ToInt32(carryForward.status)), new SqlParameter("@progress", Convert.ToString(carryForward.progress)),
                new SqlParameter("@message", Convert.ToString(carryForward.message)), new SqlParameter("@username", Convert.ToString(carryForward.username)));
            // An immediate carry-forward runs inside the save call. Run catches its own errors, so
            // a failed carry-forward still returns normally and shows only as status 1 on the
            // record.
            if (Convert.ToInt32(carryForward.carryforwardtype) == 0) Run(Convert.ToInt32(id));
        }

        /// <summary>没有预留的云账套</summary>
        public string GetMinReserveCloudAccounts(int accNum) { return string.Empty; }

        public CarryForwardDTO GetCarryForwardById(int id)
        {
            // An unknown id gives null.
            return Find("id=@id", new SqlParameter("@id", id)).FirstOrDefault();
        }

        public List<CarryForwardDTO> GetCurrentCarryForward()
        {
            return Find("status in (2,3)");
        }

        /// <summary>按账套、新账套、申请日期筛选，按页（pageIndex 从 1 起）</summary>
        public List<CarryForwardDTO> GetCarryForwardLog(QueryParameters queryParameters)
        {
            int size = Convert.ToInt32(queryParameters.pageSize), index = Convert.ToInt32(queryParameters.pageIndex);
            // pageIndex starts at 1, and values below 1 act as 1. With pageSize 20 and pageIndex
            // 3, rows 41 to 60 of the newest-first list are taken. The whole filtered log is read
            // before paging.
            return Log(queryParameters).Skip(Math.Max(index - 1, 0) * size).Take(size).ToList();
        }

        public int GetCarryForwardLogCount(QueryParameters queryParameters)
        {
            // Uses the same filter as GetCarryForwardLog, counted before paging, so the two agree
            // on totals.
            return Log(queryParameters).Count;
        }

        public int GetCarryForwardCount(string accNum)
        {
            // A null or empty accNum matches every record.
            return Find("@accnum='' or accnum=@accnum", new SqlParameter("@accnum", accNum ?? string.Empty)).Count;
        }

        public void CancelCarryForward(int id)
        {
            // Only a waiting record (status 2) is cancelled. A running, finished or unknown one is
            // left as it is, and no error is raised.
            Session().executeNonQuery("update SM_CarryForward set status=4,progress='已取消',endtime=@endtime where id=@id and status=2", new SqlParameter("@endtime", Time(DateTime.Now)), new SqlParameter("@id", id));
        }

        /// <summary>结转失败的账套重新结转</summary>
        public void RecoverFailedAccount(int id)
        {
            CarryForwardDTO carryForward = GetCarryForwardById(id);
            // Only a record with status 1 is rerun; other statuses and unknown ids do nothing.
            if (carryForward != null && carryForward.status == 1) Run(id);
        }

        /// <summary>这里没有邮件设置：只记日志</summary>
        public void SendErrorMail(string message)
        {
            log.Info("SendErrorMail " + message);
        }

        private List<CarryForwardDTO> Log(QueryParameters q)
        {
            // Each filter is skipped when its value is empty. The end date is moved one day on and
            // compared with less-than, so records applied at any time on the end date itself are
            // included.
            return Find("(@accnum='' or accnum=@accnum) and (@newnum='' or newaccnum=@newnum) and (@startdate='' or applytime>=@startdate) and (@enddate='' or applytime<@enddate)",
                new SqlParameter("@accnum", Convert.ToString(q.caccnum) ?? string.Empty), new SqlParameter("@newnum", Convert.ToString(q.newnum) ?? string.Empty),
                new SqlParameter("@startdate", Convert.ToString(q.startdate) ?? string.Empty),
                new SqlParameter("@enddate", string.IsNullOrEmpty(Convert.ToString(q.enddate)) ? string.Empty : Convert.ToDateTime(q.enddate).AddDays(1).ToString("yyyy-MM-dd")));
        }

        private static List<CarryForwardDTO> Find(string where, params SqlParameter[] parameters)
        {
            // The where text is joined into the query, so callers pass fixed fragments and put
            // values in parameters. Rows come newest first.
            return Session().findDataTable("select " + Columns + " from SM_CarryForward where " + where + " order by id desc", parameters).Rows.Cast<DataRow>().Select(r => new CarryForwardDTO
            {
                id = Convert.ToInt32(r["id"]), accnum = Convert.ToInt32(r["accnum"]), accname = Convert.ToString(r["accname"]), newaccnum = Convert.ToString(r["newaccnum"]),
                newaccname = Convert.ToString(r["newaccname"]), sourcePeriod = Convert.ToString(r["sourcePeriod"]), carryforwardtype = Convert.ToInt32(r["carryforwardtype"]),
                orderStartTime = Date(r["orderStartTime"]), orderEndTime = Date(r["orderEndTime"]), applytime = Date(r["applytime"]), starttime = Date(r["starttime"]), endtime = Date(r["endtime"]),
                status = Convert.ToInt32(r["status"]), progress = Convert.ToString(r["progress"]), message = Convert.ToString(r["message"]), username = Convert.ToString(r["username"])
            }).ToList();
        }

        /// <summary>
        /// A missing time reads back as DateTime.MinValue, not null.
        /// </summary>
        static DateTime Date(object value) { return value is DBNull ? DateTime.MinValue : Convert.ToDateTime(value); }

        private static void Set(int id, int status, string progress, string message, string time)
        {
            // The time argument is a column name joined into the statement. Callers pass only
            // starttime or endtime, and that column is stamped with the current time.
            Session().executeNonQuery("update SM_CarryForward set status=@status,progress=@progress,message=@message," + time + "=@time where id=@id",
                new SqlParameter("@status", status), new SqlParameter("@progress", progress), new SqlParameter("@message", message), new SqlParameter("@time", Time(DateTime.Now)), new SqlParameter("@id", id));
        }

        /// <summary>结转：源账套的结转期间、目标账套的下一期间（期间服务的），各模块的结转处理；完成时记下各模块的状态，失败时记下原因</summary>
        private void Run(int id)
        {
            CarryForwardDTO carryForward = GetCarryForwardById(id);
            // The record is marked running before any account lookup, so a run that fails still
            // shows its start time.
            Set(id, 3, "正在结转", "结转开始", "starttime");
            // The user's data source is saved here and restored in finally, so the caller's
            // session points back at its own account whether the run succeeds or fails.
            UserInfo user = TPContext.Current.User;
            string dataSource = user == null ? null : user.DataSource;
            try
            {
                IAccount accounts = ServiceFactory.getService<IAccount>();
                AccountStruct source = accounts.GetAccountByAccNum(Convert.ToString(carryForward.accnum)), target = accounts.GetAccountByAccNum(Convert.ToString(carryForward.newaccnum));
                // A missing source or target account fails the record with this message before any
                // plugin runs.
                if (source == null || target == null) throw new BusinessException("没有结转的目标账套：" + carryForward.newaccnum);
                if (user != null) user.DataSource = source.DsName;
                IPeriodService periods = ServiceFactory.getService<IPeriodService>();
                // Both periods are looked up by method name against the source account. When a
                // lookup returns nothing, an empty PeriodDTO is passed on instead.
                PeriodDTO carrying = ServiceCall.Invoke(periods, "FindDTOByID", new object[] { source.DsName, (string)carryForward.sourcePeriod }) as PeriodDTO ?? new PeriodDTO();
                PeriodDTO coming = ServiceCall.Invoke(periods, "GetNextPeriodInfo", new object[] { source.DsName, carrying }) as PeriodDTO ?? new PeriodDTO();
                // The returned states are stored comma-joined as the record's message.
                List<string> states = CarryForwardDispatcher.Run(new DBInfo { DataSource = source.DsName, DbInstance = source.DsName }, carrying,
                    new DBInfo { DataSource = target.DsName, DbInstance = target.DsName }, coming);
                Set(id, 0, "结转完成", string.Join(",", states), "endtime");
            }
            catch (Exception e)
            {
                // Any exception marks the record failed (1) with its innermost exception's message
                // and is not rethrown.
                log.Warn("期间结转失败：" + e);
                Set(id, 1, "结转失败", e.GetBaseException().Message, "endtime");
            }
            finally
            {
                if (user != null) user.DataSource = dataSource;
            }
        }
    }
}
