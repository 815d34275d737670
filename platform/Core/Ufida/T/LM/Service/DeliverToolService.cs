/*
 * Answers the marked source voucher count with a single SQL query on the current session.
 */
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.LM.Interface;

namespace Ufida.T.LM.Service
{
    /// <summary>托运到票：已标记发货的来源单据数（LM_Delivery_b 中 IsMarkDelivery 的行，按来源单据类型和来源单据去重）</summary>
    public class DeliverToolService : IDeliverTool
    {
        public int FindMarkDeliverySourceVoucherCount()
        {
            // count(1) over the distinct subquery gives 0, not null, when nothing is marked; two
            // detail rows of one source voucher count once.
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue(
                "select count(1) from (select distinct IdSourceVoucherType, sourceVoucherId from LM_Delivery_b where IsMarkDelivery=1) marked"));
        }
    }
}
