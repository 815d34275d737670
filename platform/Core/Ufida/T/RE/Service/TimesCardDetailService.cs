using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.RE.Service
{
    /// <summary>
    /// 次卡明细：扣次时从会员次卡（ME_MemberProjectStorage_TimesCard）减去各零售单用掉的次数和金额；
    /// 次卡储值单生成次卡明细（CreateTimesCardDetail，次卡明细账此处没有）由服务替身回答。
    /// </summary>
    public class TimesCardDetailService : ITimesCardDetail
    {
        private readonly ITimesCardDetail standIn = (ITimesCardDetail)ServiceStandIn.Create(typeof(ITimesCardDetail));

        public void CreateTimesCardDetail(object voucherId, EnumItem voucherType) { standIn.CreateTimesCardDetail(voucherId, voucherType); }

        public void SubstractTimesById(Dictionary<object, List<TimesCardDTO>> timesCards)
        {
            DBSession session = DBSessionFactory.getDBSession();
            foreach (List<TimesCardDTO> cards in timesCards.Values)
                foreach (TimesCardDTO card in cards)
                    session.executeNonQuery("update ME_MemberProjectStorage_TimesCard set balancetimes=isnull(balancetimes,0)-@times, balanceamount=isnull(balanceamount,0)-@amount where id=@id",
                        new SqlParameter("@times", card.UsedTimes ?? 0), new SqlParameter("@amount", card.UsedAmount ?? 0), new SqlParameter("@id", card.ID));
        }
    }
}
