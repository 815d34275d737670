using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.BusinessApplication.Voucher
{
    /// <summary>Plain stand-in for the voucher BE base (the persistence piece brings the real one): it gives the login user.</summary>
    public class BusinessVoucherTemplate<T>
    {
        protected UserInfo UserInfo { get { return TPContext.Current.User as UserInfo; } }
    }
}
