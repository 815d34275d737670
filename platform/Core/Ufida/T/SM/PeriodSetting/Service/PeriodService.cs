using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.BAP.Base.PeriodSetting.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.SM.PeriodSetting.Service
{
    /// <summary>
    /// 会计期间（plainest form）: the rows of SM_Period in the current account's data source. A period's
    /// FiTerminalState/BizTerminalState is 0 while open, 1 once closed; a period before the start period is
    /// locked (not a bookkeeping period). The account's start is its options EnableYear/EnablePeriod.
    /// Changing stored periods runs the period validators (IPeriodValidator): a refusal keeps the period.
    /// </summary>
    public class PeriodService : IPeriodService
    {
        private const string Select = "select id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState from SM_Period";

        private static IList<PeriodDTO> Find(string where, params SqlParameter[] paras)
        {
            return Find(DBSessionFactory.getDBSession(), where, paras);
        }

        private static IList<PeriodDTO> Find(DBSession session, string where, params SqlParameter[] paras)
        {
            return session.findDataTable(Select + where + " order by begindate", paras).Rows.Cast<DataRow>().Select(ToDTO).ToList();
        }

        private static PeriodDTO ToDTO(DataRow dr)
        {
            int fi = dr.IsNull("FiTerminalState") ? 0 : Convert.ToInt32(dr["FiTerminalState"]);
            int biz = dr.IsNull("BizTerminalState") ? 0 : Convert.ToInt32(dr["BizTerminalState"]);
            PeriodDTO dto = new PeriodDTO { ID = Convert.ToInt32(dr["id"]), CurrentYear = Convert.ToInt32(dr["currentyear"]), CurrentPeriod = Convert.ToInt32(dr["currentperiod"]),
                BeginDate = Convert.ToDateTime(dr["begindate"]), EndDate = Convert.ToDateTime(dr["enddate"]), FiTerminalState = fi, BizTerminalState = biz,
                IsFITerminalClosing = fi == 1, IsBizTerminalClosing = biz == 1, IsEnable = fi != (int)PeriodTerminalState.eEndLock, IYear = Convert.ToInt32(dr["currentyear"]) };
            dto.Status = DTOStatus.Original;
            return dto;
        }

        public IList<PeriodDTO> GetPeriodInfoList(int year)
        {
            return Find(" where currentyear=@y", new SqlParameter("@y", year));
        }

        public PeriodDTO FindDTOByID(object id)
        {
            return Find(" where id=@id", new SqlParameter("@id", id)).FirstOrDefault();
        }

        /// <summary>A period of the account whose data source is named (037's carry-forward).</summary>
        public PeriodDTO FindDTOByID(string dsName, object id)
        {
            return Find(DBSessionFactory.getDBSession(dsName), " where id=@id", new SqlParameter("@id", id)).FirstOrDefault();
        }

        /// <summary>The stored period after the one given, in the account whose data source is named; null when none is.</summary>
        public PeriodDTO GetNextPeriodInfo(string dsName, PeriodDTO period)
        {
            return period == null ? null : Find(DBSessionFactory.getDBSession(dsName), " where date(begindate)>date(@d)", new SqlParameter("@d", period.EndDate)).FirstOrDefault();
        }

        /// <summary>The periods closed (type "Biz": in business, else in finance) in the account whose data source is named: those it may carry forward.</summary>
        public List<PeriodDTO> GetTerminalProcessedPeriods(string dsName, string type)
        {
            return Find(DBSessionFactory.getDBSession(dsName), string.Empty).Where(p => State(p, type) == 1).ToList();
        }

        public IList<PeriodDTO> GetPeriodOnlyList(int year)
        {
            return GetPeriodInfoList(year);
        }

        /// <summary>The periods of all years, for the function-enable page's period lists.</summary>
        public IList<PeriodDTO> GetAllFunctionPeriod(string type, object year)
        {
            return Find(string.Empty);
        }

        /// <summary>The period holding the date, null when none does.</summary>
        public PeriodDTO GetPeriodInfo(DateTime date)
        {
            return Find(" where date(begindate)<=date(@d) and date(enddate)>=date(@d)", new SqlParameter("@d", date)).FirstOrDefault();
        }

        /// <summary>0: the date is in a period; 1: in one, but after the system date (the login date); -1: in no period.</summary>
        public int GetPeriodInfo(DateTime date, ref PeriodDTO period)
        {
            PeriodDTO found = GetPeriodInfo(date);
            if (found == null) return -1;
            period = found;
            return date.Date > Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.LoginDate.Date ? 1 : 0;
        }

        public void GetPeriodInfo(int year, int month, out PeriodDTO period)
        {
            period = GetPeriodInfoList(year).FirstOrDefault(p => p.CurrentPeriod == month);
        }

        public int GetYear(DateTime date)
        {
            PeriodDTO p = GetPeriodInfo(date);
            return p == null ? 0 : p.CurrentYear;
        }

        public int GetPeriod(DateTime date)
        {
            PeriodDTO p = GetPeriodInfo(date);
            return p == null ? 0 : p.CurrentPeriod;
        }

        public PeriodDTO GetFirstPeriodInfo(int year)
        {
            return GetPeriodInfoList(year).FirstOrDefault();
        }

        public PeriodDTO GetPrevPeriodInfo(PeriodDTO period)
        {
            return Find(" where date(enddate)<date(@d)", new SqlParameter("@d", period.BeginDate)).LastOrDefault();
        }

        public DateTime GetYearMaxDate(int year)
        {
            PeriodDTO last = GetPeriodInfoList(year).LastOrDefault();
            return last == null ? DateTime.MinValue : last.EndDate;
        }

        /// <summary>The account's years (column currentyear).</summary>
        public UFTable GetYears()
        {
            return DBSessionFactory.getDBSession().findTable("select distinct currentyear from SM_Period order by currentyear");
        }

        /// <summary>Deletes the periods of the year.</summary>
        public void Delete(int year)
        {
            DBSessionFactory.getDBSession().executeNonQuery("delete from SM_Period where currentyear=@y", new SqlParameter("@y", year));
        }

        public bool IsExistAccountingYear(int year)
        {
            return GetPeriodNum(year) > 0;
        }

        public int GetPeriodNum(int year)
        {
            return GetPeriodInfoList(year).Count;
        }

        /// <summary>The account's start year: option EnableYear, else its first year of periods.</summary>
        public int GetEnableYear()
        {
            object v = new Ufida.T.SM.AccountOption.AccountOptionService().GetAccValue(DBSessionFactory.getDBSession().DsName, "EnableYear");
            if (v != null && !(v is DBNull) && v.ToString() != string.Empty) return Convert.ToInt32(v);
            PeriodDTO first = Find(string.Empty).FirstOrDefault();
            return first == null ? 0 : first.CurrentYear;
        }

        /// <summary>The account's start period: option EnablePeriod, else 1.</summary>
        public int GetEnablePeriod()
        {
            return new Ufida.T.SM.AccountOption.AccountOptionService().GetMinEnablePeriod();
        }

        /// <summary>The start period in the start year, the first period in a later one.</summary>
        public int GetEnablePeriod(int year)
        {
            return year == GetEnableYear() ? GetEnablePeriod() : 1;
        }

        /// <summary>The last period closed (type "Biz": in business, else in finance), null when none is.</summary>
        public PeriodDTO GetLatestTerminalProcessedPeriod(string type)
        {
            return Find(string.Empty).LastOrDefault(p => State(p, type) == 1);
        }

        public PeriodDTO GetLatestTerminalProcessedPeriod()
        {
            return GetLatestTerminalProcessedPeriod("FI");
        }

        /// <summary>The first period not closed (type "Biz": in business, else in finance), null when none is.</summary>
        public PeriodDTO GetFirstNoTerminalProcessedPeriod(string type)
        {
            return Find(string.Empty).FirstOrDefault(p => State(p, type) != 1 && p.IsEnable);
        }

        public PeriodDTO GetFirstNoTerminalProcessedPeriod()
        {
            return GetFirstNoTerminalProcessedPeriod("FI");
        }

        private static int State(PeriodDTO p, string type)
        {
            return string.Equals(type, "Biz", StringComparison.OrdinalIgnoreCase) ? p.BizTerminalState : p.FiTerminalState;
        }

        /// <summary>num periods of the year from start to end, a month each (the last ones shorter when num months do not fit), the last ending at end.</summary>
        public IList<PeriodDTO> GenerateAccPeriods(int year, int num, DateTime start, DateTime end)
        {
            return Generate(year, 1, num, start, end);
        }

        private static List<PeriodDTO> Generate(int year, int first, int num, DateTime start, DateTime end)
        {
            // As 037's create-account wizard spreads them (DateTimeArithmetic): while num months leave the last under two
            // days, the last period is end's last two days and the others fit before it.
            if (num > 1 && start.AddMonths(num - 1) >= end)
            {
                List<PeriodDTO> head = Generate(year, first, num - 1, start, end.AddDays(-2));
                head.Add(new PeriodDTO { CurrentYear = year, IYear = year, CurrentPeriod = first + num - 1, BeginDate = end.AddDays(-1), EndDate = end, IsEnable = true });
                return head;
            }
            List<PeriodDTO> list = new List<PeriodDTO>();
            for (int i = 0; i < num; i++)
            {
                DateTime begin = start.AddMonths(i);
                list.Add(new PeriodDTO { CurrentYear = year, IYear = year, CurrentPeriod = first + i, BeginDate = begin, EndDate = i == num - 1 ? end : start.AddMonths(i + 1).AddDays(-1), IsEnable = true });
            }
            return list;
        }

        /// <summary>The year after maxYear: its periods a year on (a period ending on a month's last day ends on it again);
        /// without them twelve months from January.</summary>
        public IList<PeriodDTO> GenerateNextYearPeriod(int maxYear)
        {
            IList<PeriodDTO> last = GetPeriodInfoList(maxYear);
            if (last.Count == 0) return Generate(maxYear + 1, 1, 12, new DateTime(maxYear + 1, 1, 1), new DateTime(maxYear + 1, 12, 31));
            return last.Select(p =>
            {
                DateTime end = p.EndDate.AddYears(1);
                if (p.EndDate.Day == DateTime.DaysInMonth(p.EndDate.Year, p.EndDate.Month)) end = new DateTime(end.Year, end.Month, DateTime.DaysInMonth(end.Year, end.Month));
                return new PeriodDTO { CurrentYear = maxYear + 1, IYear = maxYear + 1, CurrentPeriod = p.CurrentPeriod, BeginDate = p.BeginDate.AddYears(1), EndDate = end, IsEnable = true };
            }).ToList();
        }

        /// <summary>Keeps the first keep periods (the last of them ending on ChengedPeriodEndDate when given) and
        /// makes count more from the day after, the last ending at end.</summary>
        public IList<PeriodDTO> GeneratePeriodsWhenEndDateChange(IList<PeriodDTO> periods, int year, int count, int keep, DateTime start, DateTime end, IDictionary<string, object> paras)
        {
            List<PeriodDTO> list = periods.Take(keep).ToList();
            object changed;
            if (paras != null && paras.TryGetValue("ChengedPeriodEndDate", out changed) && changed != null)
            {
                if (list.Count > 0) list[list.Count - 1].EndDate = Convert.ToDateTime(changed);
                start = Convert.ToDateTime(changed).AddDays(1);
            }
            else if (list.Count > 0)
            {
                start = list[list.Count - 1].EndDate.AddDays(1);
            }
            list.AddRange(Generate(year, keep + 1, count, start, end));
            return list;
        }

        /// <summary>Adds the periods (one not enabled is locked).</summary>
        public void Creates(IList<PeriodDTO> periods)
        {
            Creates(DBSessionFactory.getDBSession(), periods);
        }

        public static void Creates(DBSession session, IList<PeriodDTO> periods)
        {
            foreach (PeriodDTO p in periods)
            {
                if (!p.IsEnable) p.FiTerminalState = p.BizTerminalState = (int)PeriodTerminalState.eEndLock;
                Insert(session, p);
            }
        }

        private static void Insert(DBSession session, PeriodDTO p)
        {
            p.ID = Convert.ToInt32(session.executeScalar("select ifnull(max(id),0)+1 from SM_Period"));
            session.executeNonQuery("insert into SM_Period(id,code,name,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState,isadjustment) values(@id,@code,@code,@y,@p,@b,@e,@fi,@biz,0)",
                new SqlParameter("@id", p.ID), new SqlParameter("@code", p.CurrentYear + "." + p.CurrentPeriod.ToString().PadLeft(2, '0')), new SqlParameter("@y", p.CurrentYear), new SqlParameter("@p", p.CurrentPeriod),
                new SqlParameter("@b", p.BeginDate.Date), new SqlParameter("@e", p.EndDate.Date), new SqlParameter("@fi", p.FiTerminalState), new SqlParameter("@biz", p.BizTerminalState));
        }

        /// <summary>Stores the periods given (a new one is added) as their years' periods: a stored period of the year after the last
        /// given is dropped (a smaller count). The stored periods changed or dropped are kept only when every period validator passes
        /// each as it stands; otherwise none is.</summary>
        public void Updates(IList<PeriodDTO> periods)
        {
            IList<PeriodDTO> dropped = periods.GroupBy(p => p.CurrentYear).SelectMany(y => Find(" where currentyear=@y and currentperiod>@n", new SqlParameter("@y", y.Key), new SqlParameter("@n", y.Max(p => p.CurrentPeriod)))).ToList();
            foreach (PeriodDTO stored in periods.Where(p => p.ID != null && p.Status == DTOStatus.Updated).Select(p => FindDTOByID(p.ID)).Concat(dropped))
            {
                if (stored != null && !PeriodValidatorDispatcher.Validate(stored))
                    throw new BusinessException(string.Format("会计期间{0}.{1}已有业务数据，不能修改", stored.CurrentYear, stored.CurrentPeriod.ToString().PadLeft(2, '0')));
            }
            DBSession session = DBSessionFactory.getDBSession();
            foreach (PeriodDTO p in periods)
            {
                if (p.ID == null)
                {
                    Insert(session, p);
                    continue;
                }
                session.executeNonQuery("update SM_Period set currentyear=@y,currentperiod=@p,begindate=@b,enddate=@e,FiTerminalState=@fi,BizTerminalState=@biz where id=@id",
                    new SqlParameter("@y", p.CurrentYear), new SqlParameter("@p", p.CurrentPeriod), new SqlParameter("@b", p.BeginDate.Date), new SqlParameter("@e", p.EndDate.Date),
                    new SqlParameter("@fi", p.FiTerminalState), new SqlParameter("@biz", p.BizTerminalState), new SqlParameter("@id", p.ID));
            }
            foreach (PeriodDTO p in dropped) session.executeNonQuery("delete from SM_Period where id=@id", new SqlParameter("@id", p.ID));
        }
    }
}
