/*
 * Forwards voucher-editing option checks and option updates for a business code and workflow node
 * unchanged to the WFOptionSettingBP instance created in the constructor.
 */
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.EAP.WF.Services
{
    public class WFOptionSettingService : IWFOptionSettingService
    {
        private readonly WFOptionSettingBP _optionSettingBp;
        private static readonly ILog _log = LogManager.GetLogger("WFOptionSettingService");

        public WFOptionSettingService() {
            _optionSettingBp = new WFOptionSettingBP();
        }

        /// <summary>
        /// nodeId defaults to "0" when omitted, here and in the other CanUpdate methods.
        /// </summary>
        public bool CanUpdateVoucher(string bizCode, string nodeId = "0") {
            return _optionSettingBp.CanUpdateVoucher(bizCode, nodeId);
        }

        public bool CanUpdateVoucherDelRows(string bizCode, string nodeId = "0") {
            return _optionSettingBp.CanUpdateVoucherDelRows(bizCode, nodeId);
        }

        public bool CanUpdateVoucherInsertRows(string bizCode, string nodeId = "0") {
            return _optionSettingBp.CanUpdateVoucherInsertRows(bizCode, nodeId);
        }
        public bool CanUpdateVoucherAttachment(string bizCode, string nodeId = "0") {
            return _optionSettingBp.CanUpdateVoucherAttachment(bizCode, nodeId);
        }

        /// <summary>
        /// Writes the named option value for the business code and node through the same BP and
        /// returns its result.
        /// </summary>
        public bool Updata(string bizCode, string name, string value, string nodeId)
        {
            return _optionSettingBp.Updata(bizCode, name, value, nodeId);
        }
    }
}
