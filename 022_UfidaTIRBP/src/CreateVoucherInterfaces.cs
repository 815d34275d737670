using Ufida.T.IR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;

using Ufida.T.BEI.DTO;

using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// 生成单据的接口定义
    /// </summary>
    public interface ICreateVoucher
    {
        /// <summary>
        /// 获取单据DTO 转换规则调整之后的DTO
        /// </summary> 
        /// <returns>转换规则调整之后的DTO，注意转换调整之后的DTO类型可能与传入的类型不一致</returns>
        DTO GetDTO(DTO fromDTO, IRReconciliationSchemeDTO reconciliationSchemeDTO);

        /// <summary>
        /// 设置单据的DTO
        /// </summary>
        void SetDTO(DTO fromDTO, DTO toDTO);

        /// <summary>
        /// 生成单据
        /// </summary>
        void Create(DTO toDTO);

        /// <summary>
        /// 单据生成的回调函数：业务后台生成单据后，若调用远程服务时，回调函数AfterCallback由代理调用
        /// </summary>
        /// <param name="fromDTO">原始的单据DTO</param>
        /// <param name="toDTO">生成后的单据DTO</param>
        void Callback(DTO fromDTO, DTO toDTO);
    }

    /// <summary>
    /// 生成单据的工厂类接口
    /// </summary>
    public interface ICreateVoucherFactory
    {
        /// <summary>
        /// 生成单据的目标类
        /// </summary>
        /// <returns>生成单据的目标类</returns>
        CreateVoucherOperate CreateVoucher();
    }
}
