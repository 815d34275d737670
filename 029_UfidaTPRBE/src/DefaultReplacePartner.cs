/*
 * Default merge variant; its override adds the promotion customer's customer-ID entry to
 * NeedReplaceList.
 */
namespace Ufida.T.PR.BE
{
    /// <summary>
    /// 默认伙伴合并类
    /// </summary>
    public class DefaultReplacePartner : AbstractReplacePartner
    {
        protected override void SetNeedReplaceList()
        {
            NeedReplaceList.Add("SalesPromotionCustomerDTO:idCustomer");
        }
    }
}
