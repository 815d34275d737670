/*
 * Serves the rule settings for driver salary accounting: almost every operation is passed straight
 * to Bp, and the rest use members inherited from BusinessVoucherServiceBase (FindList, FindTable,
 * FindById, Audit). The class keeps no state of its own, so each call stands alone. The only logic
 * here is in Receive, which looks up a rule by the first element of its argument array and audits
 * it.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.Base;
using Ufida.T.PBC.Interface;
using Ufida.T.WL.BP;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Ufida.T.EAP.DBLayer.Criteria.Conditions;
using Ufida.T.EAP.Data;
using System.Collections;
using Ufida.T.BAP.Base.MessageCenter.Interface;


namespace Ufida.T.WL.Service
{
    /// <summary>
    /// 服务接口：司机工资核算规则设置
    /// </summary>
    public class DriverSalaryAccountingRuleSettingService : BusinessVoucherServiceBase<DriverSalaryAccountingRuleSettingBP, DriverSalaryAccountingRuleSettingDTO>, IDriverSalaryAccountingRuleSetting, IScoreMatchingRuleSetting<DriverSalaryAccountingRuleSettingDTO, DriverSalaryAccountingRuleSettingWeiDuList>, IVoucherService<DriverSalaryAccountingRuleSettingDTO>, IEntityService<DriverSalaryAccountingRuleSettingDTO>, IPrintCount<DriverSalaryAccountingRuleSettingDTO>, IEntityFindService<DriverSalaryAccountingRuleSettingDTO>, IVoucherFindService<DriverSalaryAccountingRuleSettingDTO>, IVoucherBuildData, IBuildData
    {
        /// <summary>
        /// 获取所属组织内码
        /// </summary>
        /// <returns>内码</returns>
        public string GetRowAuth()
        {
            // The result from Bp is returned unchanged; nothing is cached.
            return Bp.GetRowAuth();
        }

        /// <summary>
        /// 获取数据分页
        /// </summary>
        /// <param name="Action">操作类型</param>
        /// <param name="beginIndex">起始位置</param>
        /// <param name="endIndex">结束位置</param>
        /// <param name="totalCount">所有数据条数</param>
        /// <returns></returns>
        public IList<DriverSalaryAccountingRuleSettingDTO> GetPagingData(string Action, int beginIndex, int endIndex, out int totalCount)
        {
            return Bp.GetPagingData(Action, beginIndex, endIndex, out totalCount);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="rddetailDTO"></param>
        /// <returns></returns>
        public Dictionary<string, string> Save(DriverSalaryAccountingRuleSettingDTO rddetailDTO)
        {
            // The dictionary built by Bp is handed back to the caller as is.
            return Bp.Save(rddetailDTO);
        }

        /// <summary>
        /// 停用指定内码的DTO业务对象
        /// </summary>
        /// <param name="dto">DTO业务对象</param>
        public void Disable(DriverSalaryAccountingRuleSettingDTO dto)
        {
            Bp.Disable(dto);
        }
        /// <summary>
        /// 启用指定内码的DTO业务对象
        /// </summary>
        /// <param name="dto">DTO业务对象</param>
        public void Enable(DriverSalaryAccountingRuleSettingDTO dto)
        {
            Bp.Enable(dto);
        }

        /// <summary>
        /// outInfo is set only by Bp, and the bool result is passed through unchanged.
        /// </summary>
        public bool BatchInsert(DriverSalaryAccountingRuleSettingWeiDuList weiDuList, out IList<string> outInfo)
        {
            return Bp.BatchInsert(weiDuList, out outInfo);
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="dtoLst">需要批量修改的DTO数据集</param>
        /// <param name="isUpdateAllData">是否修改所有数据，true所有数据，false只是当前选中数据</param>
        /// <param name="formula">更新的公式</param>
        public void BatchUpdate(IList<DriverSalaryAccountingRuleSettingDTO> dtoLst, bool isUpdateAllData, string formula)
        {
            // The isUpdateAllData flag and the formula text reach Bp untouched, so any checks on
            // them happen there.
            Bp.BatchUpdate(dtoLst, isUpdateAllData, formula);
        }

        /// <summary>
        /// 组织报表需要的数据行
        /// </summary>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public IList GetDTOList(string whereOql)
        {
            // The first FindList argument is an empty string and only whereOql narrows the result,
            // which comes back as an untyped IList.
            return FindList(string.Empty, whereOql);
        }

        public UFTable GetMessageTable(string selectFields, string whereOql)
        {
            // selectFields and whereOql go to FindTable as given, so the columns of the UFTable
            // depend on the caller.
            return FindTable(selectFields, whereOql);
        }

        /// <summary>
        /// 审核指定内码的规则
        /// </summary>
        /// <param name="paras">规则的内码</param>
        public void Receive(object[] paras)
        {
            // Only paras[0] is used and any other elements are ignored. An empty array does
            // nothing, and a null array throws NullReferenceException when Length is read.
            if (paras.Length != 0)
            {
                // FindById runs before Audit, so the rule that gets audited is the one loaded by
                // that id.
                Audit(this.FindById(paras[0]));
            }
        }
    }
}
