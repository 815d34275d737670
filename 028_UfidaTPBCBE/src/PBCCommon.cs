/*
 * Static helpers for wage vouchers that map years and months to wage-period enum items and
 * accounting periods through the enum and period services. GetPeriodInfoByYearAndMonth rebuilds a
 * period's Code and Name from its ToString() and pads a one-digit month, and
 * IsWagesPeriodInSysPeriods parses a wage-period name back into a year and month to check it
 * against those periods. GetMaxPieceWageSettleVoucher reads the latest piece-wage settlement row
 * straight from the database and refreshes its two enum properties.
 */
using System;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.PBC.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.PBC.BE
{
    /// <summary>
    /// 工资公共类
    /// </summary>
    public class PBCCommon
    {
        /// <summary>
        /// 通过当前年月取当前工资区间的EnumItem
        /// </summary>
        /// <param name="Year"></param>
        /// <param name="Month"></param>
        /// <returns></returns>
        public static EnumItem GetWagePeriodByYM(int Year, int Month)
        {
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            // The enum code is year times 100 plus month, e.g. 2014 and 5 give "201405".
            string code = (Year * 100 + Month).ToString();
            return enumService.GetEnumItembyCode("WA_WagePeriod", code);  //为EAP中工资期间标识名称，由EAP统一定义
        }

        /// <summary>
        /// 取出表头相应明细表的DTOLIST
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="DetailsFieldName"></param>
        /// <returns></returns>
        public static T GetDetailsList<T>(EAP.Domains.DTO dto, string DetailsFieldName)
        {
            // A null field value gives null for a reference T; a value of another type throws
            // InvalidCastException.
            return (T)dto.GetFieldValue(DetailsFieldName);
        }

        /// <summary>
        /// 取得最大期间的计件工资结算单DTO,如果没有计件工资结算单，则返回空
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetMaxPieceWageSettleVoucher<T>() where T : PieceWageSettleDTO, new()
        {
            DBSession dbSess = DBSessionFactory.getDBSession();
            StringBuilder oql = new StringBuilder();
            IEnumService enumSvr = ServiceFactory.getService<IEnumService>();
            // Latest means highest WagesYear, then highest WagesMonth within it.
            oql.Append(" SELECT TOP 1 * FROM PBC_PieceWageSettle ORDER BY WagesYear DESC,WagesMonth DESC");
            UFTable tb = dbSess.findTable(oql.ToString());
            T MaxVoucher = new T();
            if (tb != null && tb.Count == 1)
            {
                // The row only carries enum Ids, so both enum properties are replaced with full
                // items fetched by those Ids.
                MaxVoucher = (T)tb.getDTO(MaxVoucher, 0);
                //注入 枚举
                MaxVoucher.WagesPeriodNew = enumSvr.getEnumItem(MaxVoucher.WagesPeriodNew.Id.ToString());
                MaxVoucher.VoucherState = enumSvr.getEnumItem(MaxVoucher.VoucherState.Id.ToString());
            }
            else
            {
                MaxVoucher = null;
            }

            return MaxVoucher;
        }

        /// <summary>
        /// 取当前EnumItem区间的下一个区间
        /// </summary>
        /// <param name="curPeriod"></param>
        /// <returns></returns>
        public static EnumItem GetNextPeriodDtoByPeriod(EnumItem curPeriod)
        {
            var enumService = ServiceFactory.getService<IEnumService>();
            // The next period is the item whose Id is the current Id plus one, e.g. "17" gives
            // "18"; a non-numeric Id throws FormatException.
            return enumService.getEnumItem((int.Parse(curPeriod.Id) + 1).ToString());
        }

        /// <summary>
        /// 判断当前EnumItem的区间是否存在于系统期间中
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool IsWagesPeriodInSysPeriods(EnumItem item)
        {
            // Expects a "year.month" name, e.g. "2014.05" gives 2014 and 5; a name without a dot
            // throws IndexOutOfRangeException.
            string[] a = item.Name.Split('.');
            if (PBCCommon.GetPeriodInfoByYearAndMonth(int.Parse(a[0]), int.Parse(a[1])) != null)
                return true;
            return false;
        }

        /// <summary>
        /// 根据日期获取会计期间信息
        /// </summary>
        /// <param name="inDate"></param>
        /// <returns></returns>
        public static PeriodDTO GetPeriodDtoByDate(DateTime inDate)
        {
            IPeriodService periodSvr = ServiceFactory.getService<IPeriodService>();
            return periodSvr.GetPeriodInfo(inDate);
        }

        /// <summary>
        /// 根据会计年和会计月任取会计期间信息
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public static PeriodDTO GetPeriodInfoByYearAndMonth(int year, int month)
        {
            IPeriodService periodSvr = ServiceFactory.getService<IPeriodService>();
            PeriodDTO periodDto = new PeriodDTO();
            // The out argument replaces the instance created above.
            periodSvr.GetPeriodInfo(year, month, out periodDto);
            //先测试该会计期间DTO的Code与Name是否为空，如果为空，往Code和Name里放值
            periodDto = GetContainsCodeAndNamePeriod(periodDto);
            //为增加会计月05中的的0，如：2014.5，变为2014.05
            if (periodDto != null && periodDto.Code.Trim().Length == 6)
            {
                periodDto.Code = periodDto.Code.Replace(".", ".0");
                periodDto.Name = periodDto.Name.Replace(".", ".0");
            }
            return periodDto;
        }

        public static PeriodDTO GetContainsCodeAndNamePeriod(PeriodDTO periodDTO)
        {
            if (periodDTO == null)
            {
                return null;
            }
            // Code and Name are always overwritten with ToString(), whatever they held before.
            periodDTO.Code = periodDTO.ToString();
            periodDTO.Name = periodDTO.ToString();
            return periodDTO;
        }

        /// <summary>
        /// 对单据的日期进行测试，看单据的日期是否在系统期间行范围内
        /// </summary>
        /// <param name="voucherDate"></param>
        /// <returns>true:在系统期； false：不在系统期</returns>
        public static bool IsVoucherDateInSysPeriod(string voucherDate)
        {
            // Slashes become dashes before parsing, and an empty or null date is passed as
            // DateTime.MinValue; the result is true whenever the period service returns a period.
            voucherDate = (voucherDate ?? string.Empty).Replace("/", "-").Trim();
            if (PBCCommon.GetPeriodDtoByDate(voucherDate == null || voucherDate.ToString() == string.Empty ? DateTime.MinValue : TPDateTime.ToDateTime(voucherDate.ToString())) != null)
                return true;
            return false;
        }

        /// <summary>
        /// 通过标识取得相应标识的EnumItem
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public static EnumItem GetEnumItemByID(string itemid)
        {
            IEnumService enumSvr = ServiceFactory.getService<IEnumService>();
            // The cast adds nothing for an item already typed EnumItem; a missing id returns
            // whatever the service returns.
            return (EnumItem)enumSvr.getEnumItem(itemid);
        }
    }
}
