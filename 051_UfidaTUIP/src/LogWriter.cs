/*
 * Writes operation log entries and exposes this through AjaxPro methods that page script can call
 * under the "LogWriter" namespace. AddLog maps the operation name to the Name of the matching
 * "OperationType" enum value and records a native, successful entry. The print and export helpers
 * call it with a fixed operation and an empty description.
 */
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.CommonDTO;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 操作日志
    /// </summary>
    [AjaxNamespace("LogWriter")]
    public class LogWriter
    {
        [AjaxMethod]
        public static void AddLog(string voucherTypeCode, string code, string moduleCode, string operationName, string description)
        {
            IOperationLogService service = ServiceFactory.getService<IOperationLogService>();
            string value = ServiceFactory.getService<IEnumService>().getEnumValue("OperationType", operationName).Name;
            service.AddLog(BringType.Native, moduleCode, voucherTypeCode, value, Status.Success, code, description);

        }
        [AjaxMethod]
        public static void AddPrintLog(string voucherTypeCode, string moduleCode, string code)
        {
            AddLog(voucherTypeCode, code, moduleCode, "Print", "");
        }
        [AjaxMethod]
        public static void AddExportLog(string voucherTypeCode, string moduleCode, string code)
        {
            AddLog(voucherTypeCode, code, moduleCode, "Export", "");
        }
    }
}
