/*
 * Assigns or maintains voucher numbers by routing each DTO to the voucher type service, depending
 * on whether the DTO is new, deleted or modified. One lazily created helper instance holds the
 * service, and the service itself is fetched on first use.
 */
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.PR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.PR.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public class VoucherCodeHelper
    {
        #region 私有变量

        protected IVoucherTypeService voucherTypeSrv
        {
            get
            {
                if (_voucherTypeSrv == null)
                    _voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();

                return _voucherTypeSrv;
            }
        }
        protected static VoucherCodeHelper Help
        {
            get
            {
                if (_help == null)
                    _help = new VoucherCodeHelper();
                return _help;
            }
        }

        private IVoucherTypeService _voucherTypeSrv = null;

        private static VoucherCodeHelper _help = null;

        #endregion

        /// <summary>
        /// 获取编码规则并修改编码
        /// </summary>
        public static void SetVoucherCode(string voucherCode, DTO dto)
        {
            int id = int.MinValue;
            // An ID that is null or not an integer fails to parse and leaves id at 0. It is then
            // treated as new, like any id below 1; for example, ID 0 gets a fresh auto code
            // written into dto.Code.
            int.TryParse(Convert.ToString(dto.ID), out id);
            if (id < 1) //新增
                dto.Code = Help.voucherTypeSrv.GetNewAutoCode(voucherCode, dto);
            else
            {
                // For existing records, a deleted DTO releases its number through
                // DoBreakNumberCode, and any other status goes through DoCodeConcurrent.
                if (dto.Status == DTOStatus.Deleted) //删除
                {
                    Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto);
                }
                else //修改
                {
                    Help.voucherTypeSrv.DoCodeConcurrent(voucherCode, dto);
                }
            }
        }

        /// <summary>
        /// 删除单据时处理流水号
        /// </summary>
        public static void DoBreakNumberCode(string voucherCode, DTO dto)
        {
            Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto);
        }
    }
}
