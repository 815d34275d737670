/*
 * Holds shared WL constants: the five logistics status enum items fetched from IEnumService,
 * resource texts for the operation description and operation types, and two function codes.
 * SaveSuccessLog uses these to write a success entry through the operation log service. All values
 * are static fields set during type initialization. Each enum item and resource text is therefore
 * loaded once per application domain and shared by every caller, including TMSHelper's status
 * conversions.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.CommonInterface;
using Ufida.T.WL.DTO;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.BAP.BusinessApplication.Util;

namespace Ufida.T.WL.BP
{
    public class WLOperateHelper
    {

        /// <summary>
        /// Static field initializers run in textual order, so this service must stay above the
        /// EnumItem fields that call it. Moved below them, it would still be null when they
        /// initialize, and type initialization would fail.
        /// </summary>
        private static IEnumService enumService = ServiceFactory.getService<IEnumService>();

        /// <summary>
        /// 物流状态枚举值：已签收
        /// </summary>
        public static EnumItem WL_Signed = enumService.getEnumValue("WL_LogisticsStatus", "01");
        /// <summary>
        /// 物流状态枚举值：部分签收
        /// </summary>
        public static EnumItem WL_PartSigned = enumService.getEnumValue("WL_LogisticsStatus", "02");
        /// <summary>
        /// 物流状态枚举值：下次继续配送
        /// </summary>
        public static EnumItem WL_NextDistRibution = enumService.getEnumValue("WL_LogisticsStatus", "03");
        /// <summary>
        /// 物流状态枚举值：拒付
        /// </summary>
        public static EnumItem WL_Rejection = enumService.getEnumValue("WL_LogisticsStatus", "04");
        /// <summary>
        /// 物流状态枚举值：退回仓库
        /// </summary>
        public static EnumItem WL_ReturnedToWarehouse = enumService.getEnumValue("WL_LogisticsStatus", "05");

        /// <summary>
        ///操作说明内容
        /// </summary>
        public static string OperateDesc = BapResourceHelper.GetGlobalResourceText("WL", "WL_Voucher_00001");

        /// <summary>
        /// 功能功能代码
        /// </summary>
        public static class FunctionCode
        {
            /// <summary>
            /// 功能编号 WL10计件工资结算单
            /// </summary>
            public static string WL10 = "WL10";
            /// <summary>
            /// 功能编号 WL20运费结算单
            /// </summary>
            public static string WL20 = "WL20";
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public static class OperateType
        {
            /// <summary>
            /// 计件工资结算单 :重算
            /// </summary>
            public static string PieceWageSettleVoucher_ReCalculate = BapResourceHelper.GetGlobalResourceText("WL", "WL_Voucher_00002");
            /// <summary>
            /// 计件工资结算单  :发放处理
            /// </summary>
            public static string PieceWageSettleVoucher_GiveOut = BapResourceHelper.GetGlobalResourceText("WL", "WL_Voucher_00003");
            /// <summary>
            /// 计件工资结算单  :反发放处理
            /// </summary>
            public static string PieceWageSettleVoucher_UnGiveOut = BapResourceHelper.GetGlobalResourceText("WL", "WL_Voucher_00004");
        }

        /// <summary>
        /// 单据发生业务操作后，记录成功日志
        /// </summary>
        /// <param name="funccode">功能代码</param>
        /// <param name="operationtype">业务操作码</param>
        /// <param name="strDocNo">单据号</param>
        /// <param name="operateDesc">操作简述</param> 
        public static void SaveSuccessLog(string funccode, string operationtype, string strDocNo, string operateDesc = "")
        {
            // Only an empty string, which is also the default, switches to the OperateDesc text;
            // an explicit null is passed on to AddLog as null.
            if (operateDesc == string.Empty) operateDesc = OperateDesc;

            // Always logs with Status.Success and BringType.Direct under the module code held in
            // MODULECODE.
            ServiceFactory.getService<IOperationLogService>().AddLog(BringType.Direct, MODULECODE, funccode, operationtype, Status.Success, strDocNo, operateDesc);
        }

        /// <summary>
        /// 子系统编码
        /// </summary>
        public static string MODULECODE = "WL";

        /// <summary>
        /// 获得全局资源中文描述
        /// </summary>
        /// <param name="GlobalResourceName">资源Code</param>
        /// <returns>资源名称</returns>
        public static string GetGlobalResourceDesc(string GlobalResourceName)
        {
            // Looks up the key under MODULECODE, the same way OperateDesc does with "WL", so
            // callers pass only the resource key.
            return BapResourceHelper.GetGlobalResourceText(MODULECODE, GlobalResourceName);
        }
    }
}
