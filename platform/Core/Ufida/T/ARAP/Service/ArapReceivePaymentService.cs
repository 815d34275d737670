/*
 * Prepares and saves receipt/payment vouchers through NewDTOPersister. GetInstanceDetail and
 * Divide go to the standIn object. GetInstance needs ICurrencyService from ServiceFactory, and
 * Create needs TPContext.Current.User to be set.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.ARAP.DTO;
using Ufida.T.ARAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.Stubs;

namespace Ufida.T.ARAP.Service
{
    /// <summary>
    /// 收付款单（最简形式）：GetInstance 给出今天的、本位币的、金额为零的新单据，Create 以当前用户为制单人、未审（181）存入 ARAP_ReceivePayment；
    /// 明细与拆分由服务替身回答。
    /// </summary>
    public class ArapReceivePaymentService : IArapReceivePayment
    {
        private readonly IArapReceivePayment standIn = (IArapReceivePayment)ServiceStandIn.Create(typeof(IArapReceivePayment));

        public ArapReceivePaymentDTO GetInstance(string busiTypeID)
        {
            CurrencyDTO currency = ServiceFactory.getService<ICurrencyService>().GetNative();
            // Amount and OrigAmount start at 0 rather than null. The native currency is stored
            // both as an object and as an ID.
            return new ArapReceivePaymentDTO { VoucherDate = DateTime.Today, Currency = currency, Idcurrency = currency.ID, Amount = 0, OrigAmount = 0 };
        }

        public void Create(ArapReceivePaymentDTO dto)
        {
            UserInfo user = TPContext.Current.User;
            // The maker fields are always overwritten with the current user, whatever the caller
            // set.
            dto.MakerId = user.UserID;
            dto.Maker = user.UserName;
            // A state already on the DTO is kept. Only a null state gets the default item.
            if (dto.VoucherState == null) dto.VoucherState = new EnumItem { Id = "181", Code = "00" };
            new NewDTOPersister().Create(dto);
        }

        public ArapReceivePaymentDetailDTO GetInstanceDetail() { return standIn.GetInstanceDetail(); }
        public void Divide(ArapReceivePaymentDTO dto) { standIn.Divide(dto); }
    }
}
