/*
 * Runs voucher generation for a batch of source documents under one reconciliation scheme and
 * reports how many succeeded and failed. For each document a factory is built by reflection from
 * the scheme's ToVoucher name. Its operate object is then driven through Valid, GetDTO, SetDTO,
 * Create and Callback, after which the transaction is committed. Any exception rolls back that
 * document alone, adds a line to the batch log and lets the loop continue.
 */
using Ufida.T.ARAP.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.BEI.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.FI.Base;
using Ufida.T.IR.DTO;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ufida.T.IR.BP
{
    public class CreateVoucherBase
    {
        /// <summary>
        /// Returns a dictionary with the keys Success and Fail. A null or empty list becomes an
        /// empty one, so nothing runs and both counts are 0, but the batch log and completion
        /// message are still written.
        /// </summary>
        public Dictionary<string, int> ReconciliationDocument(List<EAP.Domains.DTO> dtoList, IRReconciliationSchemeDTO schemeDTO)
        {
            if (dtoList == null || dtoList.Count == 0)
            {
                BapResourceHelper.GetGlobalResourceText("IR", "IR_CreateVoucher_00001");
                dtoList = dtoList ?? new List<EAP.Domains.DTO>();
            }
            // A missing translation code stops the whole batch before any document is processed,
            // and the error reports the scheme as Code|Name.
            if (string.IsNullOrEmpty(schemeDTO.TranslateCode))
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("IR_CreateVoucher_00009", schemeDTO.Code + "|" + schemeDTO.Name);
            }
            ILog logger = LogManager.GetLogger("IR智能生单:");
            List<string> voucherLog = new List<string>();
            int successCount = 0;
            int errorCount = 0;
            foreach (var fromDTO in dtoList)
            {
                try
                {

                    // A new factory and operate object per document keep state such as the
                    // business type from carrying over to the next document.
                    ICreateVoucherFactory factory = CreateInstance(schemeDTO);//创建一个工厂对象。 
                    CreateVoucherOperate createOerate = factory.CreateVoucher();
                    createOerate.Valid(fromDTO, schemeDTO);
                    EAP.Domains.DTO toDTO = createOerate.GetDTO(fromDTO, schemeDTO);
                    createOerate.SetDTO(fromDTO, toDTO, schemeDTO);
                    createOerate.Create(toDTO);
                    createOerate.Callback(fromDTO, toDTO, schemeDTO);
                    // The commit comes only after Callback, so a failing callback insert rolls
                    // back that document's voucher too.
                    Ufida.T.EAP.Aop.Util.ServiceMethodResvol.UserCtrlCommitTrans();
                    //成功数
                    successCount += 1;
                }
                catch (Ufida.T.EAP.ErrorInfo.BusinessException ex)
                {
                    Ufida.T.EAP.Aop.Util.ServiceMethodResvol.UserCtrlRollBackTrans();
                    // Business errors record the error code, ID, Code, Name and resource text.
                    // Other exceptions record only their message.
                    voucherLog.Add("【错误码：" + ex.ErrorCode + "】ID：" + fromDTO.ID?.ToString() + ",Code：" + fromDTO.Code + ",Name：" + fromDTO.Name + IRHelper.GetResourceValue(ex));
                    //失败数
                    errorCount += 1;
                    logger.Warn("生单业务异常【" + ex.ErrorCode + "】,对账方案编码为:" + schemeDTO.Code + "，源单据ID为:" + fromDTO.ID.ToString());

                }
                catch (Exception ex)
                {
                    Ufida.T.EAP.Aop.Util.ServiceMethodResvol.UserCtrlRollBackTrans();
                    voucherLog.Add(ex.Message);
                    //失败数
                    errorCount += 1;
                    logger.Warn("生单异常【" + ex.Message + "】,对账方案编码为:" + schemeDTO.Code + "，源单据id为:" + fromDTO.ID.ToString());

                }
                finally
                {
                    logger.Warn("生单finally,对账方案编码为:" + schemeDTO.Code + "，源单据id为:" + fromDTO.ID.ToString());
                }
            }
            Dictionary<string, int> dic = new Dictionary<string, int>() { { "Success", successCount }, { "Fail", errorCount } };//返回
            //写日志
            BatchVoucherHelper.WriteBatchVoucherLog(voucherLog, BusinessContext.Current.UserInfo.UserName, 4);
            //执行完成
            string messages = string.Format(Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("IR", "IR_CreateVoucher_00002"), successCount.ToString(), errorCount.ToString());
            logger.Warn("生单完成，" + messages);
            return dic;
        }
        /// <summary>
        /// Loads Ufida.T.IR.BP.dll from the server folder and creates the ToVoucher-plus-Factory
        /// type, passing the scheme to its constructor. For example, ExpenseVoucher yields
        /// Ufida.T.IR.BP.ExpenseVoucherFactory. Any load, lookup or constructor failure becomes a
        /// business error that names ToVoucher.
        /// </summary>
        public static ICreateVoucherFactory CreateInstance(IRReconciliationSchemeDTO schemeDTO)
        {
            try
            {
                return (ICreateVoucherFactory)Activator.CreateInstance(System.Reflection.Assembly.LoadFrom(Ufida.T.EAP.Aop.Util.Constants.getAbsolutePath("Server") + "\\Ufida.T.IR.BP.dll").GetType("Ufida.T.IR.BP." + schemeDTO.ToVoucher + "Factory"), new object[] { schemeDTO });
            }
            catch (Exception)
            {
                throw new BusinessException("BEI_CreateVoucher_00013", schemeDTO.ToVoucher);
            }
        }
    }
}
