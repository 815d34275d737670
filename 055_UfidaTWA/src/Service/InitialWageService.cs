/*
 * Exposes the opening-balance wage operations through a service class whose methods each forward
 * their arguments unchanged to the InitialWageBP held in base.Bp and return its result. The class
 * adds no state or checks of its own, so validation, paging and persistence all happen in the BP.
 * Callers that need checks before saving must call CheckSavePre or CheckData themselves, since
 * Save does not call them here.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Data;

using Ufida.T.BAP.Base;
using Ufida.T.WA.DTO;
using Ufida.T.WA.Interface;
using Ufida.T.WA.BP;
using Ufida.T.WA.BE;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;

namespace Ufida.T.WA.Service
{
    /// <summary>
    /// The base class supplies Bp. The generic arguments tie this service to InitialWageBP and to
    /// InitialWageHeadDTO as its voucher type.
    /// </summary>
    public class InitialWageService : BusinessVoucherServiceBase<InitialWageBP, InitialWageHeadDTO>, IInitialWage
    {
        /// <summary>
        /// 调整时保存
        /// </summary>
        /// <param name="dto"></param>
        public void Save(InitialWageHeadDTO dto)
        {
            base.Bp.Save(dto);
        }

        /// <summary>
        /// 根据ID获取DTO不带详表
        /// </summary>
        /// <param name="id"></param>
        public InitialWageHeadDTO FindByIdWithOutDetail(object id)
        {
            return base.Bp.FindByIdWithOutDetail(id);
        }

        /// <summary>
        /// 根据Code修改期初工资数据，用于导入
        /// </summary>
        /// <param name="dto"></param>
        public void UpdateForImportExport(InitialWageHeadDTO dto)
        {
            base.Bp.UpdateForImportExport(dto);
        }

        /// <summary>
        /// Overrides the base FindLast so the lookup goes through the BP's own FindLast. totalCount
        /// is filled by that call.
        /// </summary>
        public override InitialWageHeadDTO FindLast(out int totalCount, InitialWageHeadDTO dto, string whereOql, int standandLevel)
        {
            return base.Bp.FindLast(out totalCount, dto, whereOql, standandLevel);
        }

        /// <summary>
        ///  写的是个公共方法 可以根据得到单据的FIELD判断得到数据类型 少写准确类型的方法
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public UFTable FindDetailTable(string sql)
        {
            // The SQL text is passed on unchanged, so the caller is responsible for its content
            // and for the columns it returns.
            return base.Bp.FindDetailTable(sql);
        }

        public void OADeleteDetails(InitialWageHeadDTO dto, string detailName)
        {
            base.Bp.OADeleteDetails(dto, detailName);
        }

        /// <summary>
        /// 确定是否可使用期初工资
        /// </summary>
        public string GetAuthInitialWage()
        {
            return base.Bp.GetAuthInitialWage();
        }

        /// <summary>
        /// 校验
        /// </summary>
        /// <returns></returns>
        public string CheckData()
        {
            return base.Bp.CheckData();
        }

        /// <summary>
        /// 保存前校验：年初累计预扣预缴个税的情况
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string CheckSavePre(List<InitialWageDTO> dto)
        {
            return base.Bp.CheckSavePre(dto);
        }

        /// <summary>
        /// 获得列表查询视图
        /// </summary>
        /// <param name="currentIdex">当前页码</param>
        /// <param name="pazeSize">每页行数</param>
        /// <param name="whereSql">查询条件</param>
        /// <param name="selectField">查询列，为空的话查询全部联合列</param>
        /// <param name="aggregateFields">统计列,为空的话没有统计</param>
        /// <param name="totalCount">记录总数</param>
        /// <param name="totalPage">总页数</param>
        /// <returns></returns>
        public UFTable GetInitialWage(int currentIdex, int pazeSize, string whereSql, string selectField, string aggregateFields, out int totalCount, out int totalPage)
        {
            // The paging values and both out parameters are passed straight through; the counts
            // seen by the caller are whatever the BP sets.
            return base.Bp.GetInitialWage(currentIdex, pazeSize, whereSql, selectField, aggregateFields, out totalCount, out totalPage);
        }

        public bool ExistBackVoucher()
        {
            return base.Bp.ExistBackVoucher();
        }
    }
}
