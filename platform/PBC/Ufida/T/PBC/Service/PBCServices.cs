/*
 * PBCVoucherServiceBase passes reference syncing on to its voucher BP. MBPBCWeiXinService is a
 * base for mobile piece-wage queries: it resolves the logged-in user's employee, logs visits and
 * gives the queryable year range. Its fields are read from TPContext and ServiceFactory when an
 * instance is created, so the instance keeps the user who was current at that time.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.MB.Interface;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.BP;
using Ufida.T.PBC.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.PBC.Service
{
    /// <summary>计件工资单据服务基类：交给单据的 BP（PBCVoucherBPBase）</summary>
    public class PBCVoucherServiceBase<Dto, detailDto, sunDetailDto, BP, BE> : BusinessVoucherServiceBase<BP, Dto>
        where Dto : PieceWageSettleDTO, new()
        where detailDto : PieceWageSettleDetailDTO, new()
        where sunDetailDto : Ufida.T.EAP.Domains.DTO, new()
        where BP : PBCVoucherBPBase<BE, Dto, detailDto, sunDetailDto>, new()
        where BE : PBCVoucherBEBase<Dto, detailDto, sunDetailDto>, new()
    {
        public virtual void SyncDtoProperty(Ufida.T.EAP.Domains.DTO dto, Ufida.T.EAP.Domains.DTO oldDto = null, bool withDetail = true)
        {
            Bp.SyncDtoProperty(dto, oldDto, withDetail);
        }
    }

    /// <summary>移动端（微信）计件工资查询的基类：登录用户绑定的员工、账套选项、按用户执行的查询、访问记录</summary>
    public class MBPBCWeiXinService
    {
        /// <summary>
        /// The user is captured at construction, and later calls use this user even if the context
        /// changes.
        /// </summary>
        protected UserInfo _ctx = TPContext.Current.User;

        /// <summary>
        /// This stays null until NoBindPerson finds the person, so subclasses must call that method
        /// before reading it.
        /// </summary>
        protected PersonDTO thisLoginPersonDTO;

        protected IAccountOptionService accountInfoService = ServiceFactory.getService<IAccountOptionService>();

        protected IParseSql ParseSql = ServiceFactory.getService<IParseSql>();

        private static readonly ILog log = LogManager.GetLogger("MBPBCWeiXin");

        /// <summary>用户未绑定员工（1000）或员工已停用（1006）时不成功</summary>
        protected MbPBCWinXinResponseEntity NoBindPerson()
        {
            MbPBCWinXinResponseEntity result = new MbPBCWinXinResponseEntity { IsSucceed = true };
            // A null PersonId, or one whose text is empty, means no employee is bound.
            if (_ctx.PersonId == null || string.IsNullOrEmpty(_ctx.PersonId.ToString()))
                return new MbPBCWinXinResponseEntity { IsSucceed = false, ErrorMsg = new Error(1000) };
            // The person is looked up without permission filtering; if none is found, this is
            // treated as unbound with code 1000 as well.
            thisLoginPersonDTO = ServiceFactory.getService<IPersonService>().FindByIdNoAuth(_ctx.PersonId);
            if (thisLoginPersonDTO == null)
                return new MbPBCWinXinResponseEntity { IsSucceed = false, ErrorMsg = new Error(1000) };
            if (thisLoginPersonDTO.Disabled)
                return new MbPBCWinXinResponseEntity { IsSucceed = false, ErrorMsg = new Error(1006) };
            // On success the person remains in thisLoginPersonDTO.
            return result;
        }

        /// <summary>记下用户的访问</summary>
        protected void RecordAction(string action)
        {
            log.Info(action + " " + _ctx.UserID + " " + _ctx.UserName);
        }

        /// <summary>可查询的年份：启用年至明年</summary>
        protected PBCEntity GetBeginEndDate(DateTime beginDate)
        {
            // Both years are four-digit strings: the start date's year, and the year after the
            // server clock's current year.
            return new PBCEntity { CanStartYaer = beginDate.ToString("yyyy"), CanEndYaer = DateTime.Now.AddYears(1).ToString("yyyy") };
        }
    }
}
