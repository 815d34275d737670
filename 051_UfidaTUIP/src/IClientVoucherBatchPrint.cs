using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Print.Controller;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：按客户端选中的单据进行批量打印
    /// </summary>
    public interface IClientVoucherBatchPrint
    {
        /// <summary>
        /// 获取指定单据对应的PrintDataDTOs
        /// </summary>
        /// <param name="ids">单据ID集合</param>
        /// <returns>批量打印单据对应的PrintDataDTOs</returns>
        IList<DTO> GetVoucherPrintDataDTOs(string[] ids);

        /// <summary>
        /// 单据的编码
        /// </summary>
        string VoucherName { get; }

        /// <summary>
        /// 设置批量打印单据的模板控制
        /// </summary>
        /// <param name="ctrl">打印控制对象</param>
        /// <param name="printDtoList">打印单据对应的PrintDataDTOs</param>
        void SetPrintControl(TPrintCtrl ctrl, IList<DTO> printDtoList);
    }
}
