/*
 * Serves warehousing logistics standard price settings on top of BusinessVoucherServiceBase. Rule
 * maintenance methods cast the inherited Bp to WarehousingLogisticsPriceSettingBP and forward to
 * it. Query methods use the base FindList and FindTable instead. Receive handles incoming messages
 * by loading a record by the first id given and auditing it.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.WL.Interface;
using Ufida.T.WL.DTO;
using Ufida.T.WL.BP;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Data;

namespace Ufida.T.WL.Service
{
    /// <summary>
    /// 物流倒装卧标准价格制定--服务类
    /// </summary>
    public class WarehousingLogisticsPriceSettingService : BusinessVoucherServiceBase<WarehousingLogisticsPriceSettingBP, WarehousingLogisticsPriceSettingDTO>,  IWarehousingLogisticsPriceSetting
    {
        #region 基础数据
        public string GetRowAuth()
        {
            // The as cast yields null if Bp is of another type, and the call would then throw
            // NullReferenceException; the other BP-backed methods here share this.
            return (this.Bp as WarehousingLogisticsPriceSettingBP).GetRowAuth();
        }
        #endregion

        #region 定价方案 调单匹配规则
        /// <summary>
        /// 获取价格规则设置查询数据
        /// </summary>
        public IList<WarehousingLogisticsPriceSettingDTO> GetPagingData(string Action, int beginIndex, int endIndex, out int totalCount)
        {
            // totalCount is set by the BP as an out value, separate from the page bounded by
            // beginIndex and endIndex.
            return (this.Bp as WarehousingLogisticsPriceSettingBP).GetPagingData(Action, beginIndex, endIndex, out totalCount);
        }
        /// <summary>
        /// 保存定价方案的调单匹配规则
        /// </summary>
        public Dictionary<string, string> Save(WarehousingLogisticsPriceSettingDTO rddetailDTO)
        {
            // Returns the BP's string dictionary as is; its keys are set there.
            return (this.Bp as WarehousingLogisticsPriceSettingBP).Save(rddetailDTO);
        }
        /// <summary>
        /// 停用调单匹配规则
        /// </summary>
        public void Disable(WarehousingLogisticsPriceSettingDTO dto)
        {
            (this.Bp as WarehousingLogisticsPriceSettingBP).Disable(dto);
        }
        /// <summary>
        /// 启用调单匹配规则
        /// </summary>
        public void Enable(WarehousingLogisticsPriceSettingDTO dto)
        {
            (this.Bp as WarehousingLogisticsPriceSettingBP).Enable(dto);
        }

        /// <summary>
        /// 批量应用
        /// </summary>
        public bool BatchInsert(WarehousingLogisticsPriceSettingWeiDuList weiDuList, out IList<string> outInfo)
        {
            // outInfo is assigned by the BP alongside the bool result.
            return (this.Bp as WarehousingLogisticsPriceSettingBP).BatchInsert(weiDuList, out outInfo);
        }

        /// <summary>
        /// 批量应用（非批量新增维度组合时）
        /// </summary>
        public void BatchUpdate(IList<WarehousingLogisticsPriceSettingDTO> dtoLst, bool isUpdateAllData, string formula)
        {
            (this.Bp as WarehousingLogisticsPriceSettingBP).BatchUpdate(dtoLst, isUpdateAllData, formula);
        }

        #endregion

		#region 单据数据查询
		/// <summary>
		/// 根据whereoql查询DTOList
		/// </summary>
		public IList GetDTOList(string whereOql)
		{
			// Goes to the base FindList rather than the BP, with whereOql as the filter; the
			// result is an untyped IList.
			return this.FindList(string.Empty, whereOql);
		}

		/// <summary>
		/// 根据whereOql查Table(只需要根据selectFields过滤查询字段)
		/// </summary>
		public UFTable GetMessageTable(string selectFields, string whereOql)
		{
			// Unlike GetDTOList, passes selectFields so the UFTable carries only the requested
			// columns.
			return this.FindTable(selectFields, whereOql);
		}

		#endregion

		#region IBuildData接口
		/// <summary>
		/// 消息接收
		/// </summary>
		public void Receive(object[] paras)
        {
            // An empty array ends the call with nothing audited; a null paras would throw on
            // Length.
            if (paras.Length == 0)
                return;

            // Only the first element is used: it is loaded with FindById and the result handed to
            // Audit, and any further elements are ignored.
            this.Audit(FindById(paras[0]));
        }

		#endregion
	}
}
