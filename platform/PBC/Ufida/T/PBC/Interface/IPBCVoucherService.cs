/*
 * Service contracts for piece-wage vouchers and score-matching rule settings, each extending
 * IBusinessVoucherService with members the PBC BP classes add.
 */
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;

namespace Ufida.T.PBC.Interface
{
    /// <summary>计件工资单据服务：增删改查审，引用同步</summary>
    public interface IPBCVoucherService<T> : IBusinessVoucherService<T> where T : Ufida.T.EAP.Domains.DTO
    {
        void SyncDtoProperty(Ufida.T.EAP.Domains.DTO dto, Ufida.T.EAP.Domains.DTO oldDto = null, bool withDetail = true);
    }

    /// <summary>计分匹配规则设置服务</summary>
    public interface IScoreMatchingRuleSetting<T, W> : IBusinessVoucherService<T> where T : Ufida.T.EAP.Domains.DTO
    {
        string GetRowAuth();
        /// <summary>
        /// beginIndex and endIndex are zero-based and both inclusive; totalCount returns the number
        /// of all rows.
        /// </summary>
        System.Collections.Generic.IList<T> GetPagingData(string Action, int beginIndex, int endIndex, out int totalCount);
        System.Collections.Generic.Dictionary<string, string> Save(T rddetailDTO);
        void Disable(T dto);
        void Enable(T dto);
        /// <summary>
        /// W is the dimension list whose comma-separated values expand into rule combinations.
        /// </summary>
        bool BatchInsert(W weiDuList, out System.Collections.Generic.IList<string> outInfo);
        void BatchUpdate(System.Collections.Generic.IList<T> dtoLst, bool isUpdateAllData, string formula);
    }
}
