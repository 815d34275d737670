/*
 * Calls a remote TMS interface through ISMRetailAccountService.CCRequest, sending JSON and reading
 * back a JSON TmsResponseEntity<T> envelope. It also converts logistics states between WL enum
 * items and TMS status strings. CCRequest logs the request, the raw response with the elapsed
 * time, and any failure through LogHelper. Every failure path ends in the same BusinessException
 * WL_TMSInfo_00001 pointing to LogTMSData.log: the call throws, the body cannot be parsed, or the
 * envelope reports success false.
 */
using System;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Newtonsoft.Json;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BP
{
    public class TMSHelper
    {
        public static T CCRequest<T>(string interfaceName, object param)
        {
            // The stopwatch is never stopped. Its value is read when the response is logged, so
            // that figure covers serialization, the remote call and deserialization.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            string strParam = JsonConvert.SerializeObject(param);
            // Logged with Warn, so each request also writes a WL_Operation_Logs row.
            LogHelper.Warn("APIName:" + interfaceName + "\tRequestParam：" + strParam);
            ISMRetailAccountService _iSMRetailAccountService = ServiceFactory.getService<ISMRetailAccountService>();

            string successResult;
            try
            {
                successResult = _iSMRetailAccountService.CCRequest(interfaceName, strParam);

            }
            catch (Exception ex)
            {
                LogHelper.Error("APIName:" + interfaceName + " ErrorMes:" + ex.Message + " StackTrace:" + ex.StackTrace);
                // The original exception is not attached; its message and stack trace survive only
                // in the log line written just above.
                throw new BusinessException("WL_TMSInfo_00001", "日志文件：LogTMSData.log");
            }
            TmsResponseEntity<T> result = new TmsResponseEntity<T>(); 
            try
            {
                result = JsonConvert.DeserializeObject<TmsResponseEntity<T>>(successResult);
                // An empty or "null" body deserializes to null. Throwing here sends that case
                // through the catch below, so it is logged and converted like a parse failure.
                if (result == null) throw new JsonSerializationException("Empty response body");

            }
            catch (Exception ex)
            {
                LogHelper.Error("APIName:" + interfaceName + " ErrorMes:" + successResult + " StackTrace:" + ex.Message);
                throw new BusinessException("WL_TMSInfo_00001", "日志文件：LogTMSData.log");
             
            }
            LogHelper.Warn("APIName:" + interfaceName + "\tResponseResult：" + successResult + " 耗时：" + stopwatch.ElapsedMilliseconds + "毫秒");
            // A parsed envelope with success false is still a failure: errorCode and errorMsg are
            // logged, and the caller gets the same generic exception.
            if (!result.success)
            {
                LogHelper.Warn("APIName:" + interfaceName + "\tResponseResult：获取TMS数据失败 " + result.errorCode + " " + result.errorMsg);
                throw new BusinessException("WL_TMSInfo_00001", "日志文件：LogTMSData.log");
            }
            return result.data;
        }
  
        /// <summary>
        /// WL物流状态转化为TMS物流状态
        /// </summary>
        /// <param name="enumItemId"></param>
        /// <returns></returns>
        public static string ConvertWLToTMSLogisticsStatus(string enumItemId)
        {
            // Compares the argument against each enum item's Id. An unknown id returns null, and a
            // null argument throws NullReferenceException because Equals is called on it.
            if (enumItemId.Equals(WLOperateHelper.WL_Signed.Id)) return "SIGNED";
            else if (enumItemId.Equals(WLOperateHelper.WL_PartSigned.Id)) return "PART_SIGNED";
            else if (enumItemId.Equals(WLOperateHelper.WL_Rejection.Id)) return "REJECTION";
            else if (enumItemId.Equals(WLOperateHelper.WL_NextDistRibution.Id)) return "NEXT_DISTRIBUTION";
            else if (enumItemId.Equals(WLOperateHelper.WL_ReturnedToWarehouse.Id)) return "RETURNED_TO_WAREHOUSE";
            else return null;
        }

       /// <summary>
       /// TMS物流状态 转换为 WL物流状态枚举
       /// </summary>
       /// <param name="logisticsName"></param>
       /// <returns></returns>
        public static EnumItem ConvertTMSToWLLogisticsStatus(string logisticsName)
        {
            // Upper-casing makes the match case-insensitive, so "part_signed" maps to
            // WL_PartSigned. Unknown names return null, and a null name throws.
            switch (logisticsName.ToUpper())
            {
                case "SIGNED": return WLOperateHelper.WL_Signed;
                case "PART_SIGNED": return WLOperateHelper.WL_PartSigned;
                case "REJECTION": return WLOperateHelper.WL_Rejection;
                case "NEXT_DISTRIBUTION": return WLOperateHelper.WL_NextDistRibution;
                case "RETURNED_TO_WAREHOUSE": return WLOperateHelper.WL_ReturnedToWarehouse;
                default: return null;
            }
        }
    }

}
