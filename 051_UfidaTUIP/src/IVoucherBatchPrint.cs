using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Print.Controller;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：单据批量预览
    /// 场合：单据界面实现的批量预览的功能
    /// </summary>
    public interface IVoucherBatchPrint
    {
        /// <summary>
        /// 获取批量打印单据对应的PrintDataDTOs
        /// </summary>
        /// <returns>批量打印单据对应的PrintDataDTOs</returns>
        IList<DTO> GetVoucherPrintDataDTOs();

        /// <summary>
        /// 获取判断批量打印单据权限的单据编码
        /// </summary>
        /// <returns>单据的编码</returns>
        string GetVoucherName();

        /// <summary>
        /// 设置批量打印单据的模板控制
        /// </summary>
        /// <param name="printDtoList">打印单据对应的PrintDataDTOs</param>
        /// <param name="ctrl">打印控制对象</param>
        void SetPrintControl(IList<DTO> printDtoList, TPrintCtrl ctrl);

        /// <summary>
        /// 不具有打印权限的单据集合(单据类型编码)
        /// </summary>
        IList<string> NoAuthorityPrintVoucherCodeList { get; }
    }
}
