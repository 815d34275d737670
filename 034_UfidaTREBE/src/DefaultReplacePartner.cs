/*
 * Supplies the default targets: the idsettleCustomer and idcustomer columns of the RetailSettleDTO
 * table, both rewritten by HandleReplace.
 */
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 默认替换实现类
    /// </summary>
    public class DefaultReplacePartner : AbstractReplacePartner
    {
        protected override void SetNeedReplaceList()
        {
            this.NeedReplaceList.Add("RetailSettleDTO:idsettleCustomer");
            this.NeedReplaceList.Add("RetailSettleDTO:idcustomer");
        }

    }
}
