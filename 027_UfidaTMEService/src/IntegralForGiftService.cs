/*
 * Exposes points-for-gift voucher operations on top of the voucher service base. Almost every
 * method constructs a new IntegralForGiftBP for the single call and returns its result unchanged.
 * The class declares no fields, so nothing it adds carries over between calls. Warehouse, unit
 * price and retail price lookups for detail lines go to the static MECommonHelper instead. The two
 * Execute overloads are told apart only by parameter type, ToBeAuditQuery versus
 * VoucherQueryContext.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.PRT.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.BusinessApplication;

namespace Ufida.T.ME.Service
{
    public class IntegralForGiftService : BusinessVoucherServiceBase<IntegralForGiftBP, IntegralForGiftDTO>, IIntegralForGift
    {
        /// <summary>
        /// 根据标识获取积分转赠赠品单
        /// </summary>
        /// <param name="id">标识</param>
        /// <returns>积分转赠赠品单</returns>
        public IntegralForGiftDTO FindByIdWithOutDetail(object id)
        {
            // A new BP is made per call, here and below, so any state a BP instance holds lives
            // only for that one call.
            return new IntegralForGiftBP().FindByIdWithOutDetail(id);
        }

        /// <summary>
        /// 刷新从表的冗余属性数据
        /// </summary>
        /// <param name="dtoList"></param>
        public void SyncDetailRefernceProperties(IList<Ufida.T.EAP.Domains.DTO> dtoList)
        {
            // The parameter is typed to the base DTO class, so at compile time the list is not
            // restricted to IntegralForGiftDTO entries.
            new IntegralForGiftBP().SyncDetailRefernceProperties(dtoList);
        }


        /// <summary>
        /// 方法名称：SyncWarehouseReferenceProperties
        /// 功能说明：根据inventoryID和配送中心ID刷新出库信息
        /// </summary>
        /// <param name="sendDTOList"></param>
        public void SyncWarehouseReferenceProperties(IList<IntegralForGiftDetailDTO> sendDTOList)
        {
            // This goes to the static MECommonHelper rather than the BP, and takes typed detail
            // DTOs instead of base DTOs.
            MECommonHelper.SyncWarehouseReferenceProperties(sendDTOList);
        }

        /// <summary>
        /// 方法名称：SyncInventoryUnitPriceList
        /// 功能说明：根据BD库存档案的id获取单位换算率和存货的价格（零售价、最低售价、采购成本价）
        /// </summary>
        /// <param name="sendDTOList"></param>
        public void SyncInventoryUnitPriceList(IList<IntegralForGiftDetailDTO> sendDTOList)
        {
            MECommonHelper.SyncInventoryUnitPriceList(sendDTOList);
        }

        /// <summary>
        /// 方法名称：SyncReferenceProperty
        /// 功能说：刷新主表冗余字段
        /// </summary>
        /// <param name="withDetail"></param>
        public void SyncReferenceProperty(bool withDetail, List<Ufida.T.EAP.Domains.DTO> integralForGiftDTOList)
        {
            new IntegralForGiftBP().SyncReferenceProperty(withDetail, integralForGiftDTOList);
        }

        /// <summary>
        /// 检查生成单据
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public bool CheckGenerateVoucher(object sourceId)
        {
            return new IntegralForGiftBP().CheckGenerateVoucher(sourceId);
        }

        /// <summary>
        /// 方法名称：CanModify
        /// 功能说明：根据单据是否可操作
        /// </summary>
        public bool CanModify(IntegralForGiftDTO dto)
        {
            return new IntegralForGiftBP().CanModify(dto);
        }

        /// <summary>
        /// 回写
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO"></param>
        /// <param name="operationType"></param>
        public void UpdateBack(Ufida.T.EAP.Domains.DTO newDTO, Ufida.T.EAP.Domains.DTO oldDTO, SM.VoucherSetting.DTO.VoucherTypeDTO voucherTypeDTO, string operationType)
        {
            // operationType is a plain string passed on untouched, so the values it accepts are
            // set by the BP. voucherTypeDTO comes from the SM voucher setting namespace.
            new IntegralForGiftBP().UpdateBack(newDTO, oldDTO, voucherTypeDTO, operationType);
        }

        /// <summary>
        /// 方法名称：IsExecute
        /// 功能说明：判断是否存在转赠资格
        /// </summary>
        public bool IsExecute(IntegralForGiftDTO dto)
        {
            return new IntegralForGiftBP().IsExecute(dto);
        }

        /// <summary>
        /// voucherdate arrives as a string rather than a DateTime, so any conversion is left to the
        /// BP.
        /// </summary>
        public bool VoucherDateIsExistGift(IList<IntegralForGiftDetailDTO> tempDetailList, string voucherdate)
        {
            return new IntegralForGiftBP().VoucherDateIsExistGift(tempDetailList, voucherdate);
        }

        /// <summary>
        /// 会员应补单据生成接口
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            // Both Execute overloads return the BP's answer as is, and overload resolution on the
            // argument type picks which one runs.
            return new IntegralForGiftBP().Execute(c);
        }

        /// <summary>
        /// 会员驾驶舱缺省导航链接生成接口
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public VoucherQueryResult Execute(VoucherQueryContext c)
        {
            return new IntegralForGiftBP().Execute(c);
        }
        /// <summary>
        /// The result is nullable, so callers must handle null before using the price.
        /// </summary>
        public decimal? SyncInventoryRetailPriceNew(string Idinventory, string Idunit)
        {
            return MECommonHelper.SyncInventoryRetailPriceNew(Idinventory, Idunit);
        }

        public UFTable getMemberInfo(string[] whereSql)
        {
            return new IntegralForGiftBP().getMemberInfo(whereSql);
        }

        /// <summary>
        /// The AA.DR qualification resolves from the enclosing Ufida.T namespace and fixes which
        /// MemberDTO type is returned.
        /// </summary>
        public AA.DR.DTO.MemberDTO GetMemberByCard(string cardcode, string voucherdate)
        {
            return new IntegralForGiftBP().GetMemberByCard(cardcode, voucherdate);
        }

        public UFTable GetUFTable(string sql)
        {
            return new IntegralForGiftBP().GetUFTable(sql);
        }
    }
}
