/*
 * Exposes project (service item) stored-value operations. Each one delegates to the inherited Bp
 * instance of ProjectStorageBP, times the call with a Stopwatch and reports the elapsed time
 * through LogPerformance. The query, save, check and consume methods return an MbSubCardEntity
 * instead of throwing. For the two queries the service fills IsSucceed and Data itself; for the
 * other operations it returns the entity built by the BP. On any exception it returns an entity
 * with IsSucceed set to false and the exception message in ErrorMsg.
 */
using System;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;

using System.Diagnostics;
using Ufida.T.DR.Base;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.PRT.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.EAP.Data;

namespace Ufida.T.ME.Service
{
    /// <summary>
    /// Bp, used by every project storage method below, comes from the generic voucher service base
    /// over ProjectStorageBP and ProjectStorageVoucherDTO.
    /// </summary>
    public class ProjectStorageService : BusinessVoucherServiceBase<ProjectStorageBP, ProjectStorageVoucherDTO>,
    IProjectStorage, IToBeAudit
    {
        #region ---虚拟单据表---

        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            return null;
        }

        public VoucherQueryResult Execute(VoucherQueryContext c)
        {
            return null;
        }
        #endregion


        /// <summary>
        /// 取得套餐及其明细数据
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="IdStore">门店内码</param>        
        /// <returns></returns>
        public MbSubCardEntity GetServiceProjectPackageAndDetail(DataRangeEnum DataSource, string Condition = null, string IdStore = "")
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                var result = Bp.GetServiceProjectPackageAndDetail(DataSource, Condition, IdStore);

                // IsSucceed is set only after the BP returns without throwing, so a failed query
                // never reports success.
                ret.IsSucceed = true;
                ret.Data = result;
            }
            catch(Exception ex)
            {
                // The exception is swallowed and only its message is kept. Callers must check
                // IsSucceed, because nothing is thrown and only the timing is logged below.
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }


            // Runs after the try/catch, so the elapsed time is recorded for failed calls as well
            // as successful ones.
            LogPerformance.Info("ProjectStorageService.GetServiceProjectPackageAndDetail", sw);
            return ret;
        }

        /// <summary>
        /// 取得服务项目的子卡
        /// </summary>
        /// <param name="DataSource">数据来源</param>
        /// <param name="Condition">条件</param>
        /// <param name="IdStore">门店内码</param>
        /// <returns></returns>
        public MbSubCardEntity GetServiceProject(DataRangeEnum DataSource, string Condition = null, string IdStore = "")
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                var result = Bp.GetServiceProject(DataSource, Condition, IdStore);

                ret.IsSucceed = true;
                ret.Data = result;
            }
            catch (Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }

            // Logs under the same performance name as GetServiceProjectPackageAndDetail, so
            // timings of the two queries appear under one label.
            LogPerformance.Info("ProjectStorageService.GetServiceProjectPackageAndDetail", sw);
            return ret;
        }

        /// <summary>
        /// 项目储值单保存(无效期日期判断)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MbSubCardEntity SaveByPost(ProjectStorageVoucherDTO dto,bool isCheckDate=false)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                // On success the BP's own entity replaces the one created above, so IsSucceed and
                // ErrorMsg then depend entirely on the BP. The local entity is returned only when
                // the BP throws before the assignment.
                ret = Bp.SaveByPost(dto, isCheckDate);
            }
            catch(Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }
            LogPerformance.Info("ProjectStorageService.SaveByPost", sw);
            return ret;
        }
        //独立服务模式下的储值单保存
        public MbSubCardEntity SaveByPost(ProjectStorageVoucherDTO dto)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                // Always passes false, so this overload never runs the date check that the
                // two-argument overload performs when isCheckDate is true.
                ret = Bp.SaveByPost(dto, false);
            }
            catch (Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }
            LogPerformance.Info("ProjectStorageService.SaveByPost", sw);
            return ret;
        }

        /// <summary>
        /// 判断储值单无效期日期(可用天数)
        /// </summary>
        /// <param name="ExpirationDate"></param>
        /// <returns></returns>
        public MbSubCardEntity CheckExpirationDate(DateTime ExpirationDate)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                // The BP builds the result for the given expiration date. As in the saves, the
                // local entity is returned only when the BP throws.
                ret = Bp.CheckExpirationDate(ExpirationDate);
            }
            catch(Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }
            LogPerformance.Info("ProjectStorageService.CheckExpirationDate", sw);
            return ret;
        }

        /// <summary>
        /// 项目储值消费
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MbSubCardEntity ConsumeByPost(ProjectStorageUseData dto)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                // The entity returned by the BP's consume call is passed back unchanged; an
                // exception becomes IsSucceed false with its message.
                ret = Bp.ConsumeByPost(dto);
            }
            catch(Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }

            LogPerformance.Info("ProjectStorageService.ConsumeByPost", sw);
            return ret;
        }


        /// <summary>
        /// 项目储值消费，判断可用库存数量是否足够
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MbSubCardEntity ServiceProjectInventoryAvailableQuantityCheck(ProjectStorageUseData dto)
        { 
            
            Stopwatch sw = new Stopwatch();
            sw.Start();

            MbSubCardEntity ret = new MbSubCardEntity();
            try
            {
                // The availability check returns its verdict inside the BP's entity. A thrown
                // exception is reported the same way as a failed check, with IsSucceed false.
                ret = Bp.ServiceProjectInventoryAvailableQuantityCheck(dto);
            }
            catch (Exception ex)
            {
                ret.IsSucceed = false;
                ret.ErrorMsg = ex.Message;
            }

            LogPerformance.Info("ProjectStorageService.ServiceProjectInventoryAvailableQuantityCheck", sw);
            return ret;
        }
    }
}
