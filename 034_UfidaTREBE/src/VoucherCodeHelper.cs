/*
 * Routes voucher numbering through the voucher type service. SetVoucherCode chooses by a fixed
 * priority. An explicit GetNewAutoCode method request comes first, then a new DTO outside the
 * OnCreated event, then a deleted DTO; anything else gets a concurrency check on its existing
 * code.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 单据编号助手
    /// </summary>
    public class VoucherCodeHelper
    {
        private IVoucherTypeService _voucherTypeSrv;
        protected IVoucherTypeService voucherTypeSrv
        {
            get
            {
                // Fetched on first use and then reused through the shared instance.
                if (_voucherTypeSrv == null)
                {
                    _voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();
                }
                return _voucherTypeSrv;
            }

        }

        private static VoucherCodeHelper _help;
        /// <summary>
        /// 单例
        /// </summary>
        protected static VoucherCodeHelper Help
        {
            get
            {
                // Created on first access and reused by all static methods.
                if (_help == null)
                {
                    _help = new VoucherCodeHelper();
                }
                return _help;

            }
        }

        /// <summary>
        /// 设置单据编号
        /// </summary>
        /// <param name="voucherCode">单据编号</param>
        /// <param name="dto">单据实例项</param>
        public static void SetVoucherCode(string voucherCode, EAP.Domains.DTO dto)
        {
            int id = int.MinValue;
            int.TryParse(global::System.Convert.ToString(dto.ID), out id);
            // Convert.ToString turns a missing (null) dynamic value into an empty string, which
            // matches neither literal below.
            var eventName = global::System.Convert.ToString(dto.GetDynamicFieldValue("eventName"));
            var method = global::System.Convert.ToString(dto.GetDynamicFieldValue("Method"));
            var service = ServiceFactory.getService();

            if ("GetNewAutoCode".Equals(method))
            {
                // A GetNewAutoCode request takes a new code whatever the Status.
                dto.Code = Help.voucherTypeSrv.GetNewAutoCode(voucherCode, dto);
            }
            else if (dto.Status == DTOStatus.New && !"OnCreated".Equals(eventName))
            {
                dto.Code = Help.voucherTypeSrv.GetNewAutoCode(voucherCode, dto);
            }
            else if (dto.Status == DTOStatus.Deleted)
            {
                // A deleted DTO goes to DoBreakNumberCode, and its Code is not assigned here.
                Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto);
            }
            else
            {
                Help.voucherTypeSrv.DoCodeConcurrent(voucherCode, dto);
            }
        }

        /// <summary>
        /// 作废编号时在未审核下删除需要回收的编号
        /// </summary>
        /// <param name="voucherCode"></param>
        /// <param name="dto"></param>
        public static void DoBreakNumberCode(string voucherCode, EAP.Domains.DTO dto)
        {
            Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto);
        }
    }
}
