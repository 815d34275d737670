using System;
using AjaxPro;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebController;
using Ufida.T.UIP.Privilege;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 单据模版类
    /// </summary>
   [AjaxNamespace("VoucherEditTemplate")]

    public abstract class VoucherEditTemplate : VoucherView,IPrivilege
    {
       #region 单据操作

       /// <summary>
       /// 初始化空白单据
       /// </summary>
       public void InitNewVoucher()
       {
           // Every voucher-template action throws; a derived page must override them, or the call
           // fails at runtime.
           throw new NotImplementedException();
       }

       /// <summary>
       /// 最近一张单据修改
       /// </summary>
       public void ModifyLastVoucher()
       {
           throw new NotImplementedException();
       }

       /// <summary>
       /// 最近一张单据查看
       /// </summary>
       public void ViewLastVoucher()
       {
           throw new NotImplementedException();
       }

       /// <summary>
       /// 条件查询
       /// </summary>
       public void ModifyVoucherByID()
       {
           throw new NotImplementedException();
       }

       /// <summary>
       /// 条件查询
       /// </summary>
       public void ViewVoucherByID()
       {
           throw new NotImplementedException();
       }
       #endregion


    }

   /// <summary>
   /// 单据模版类
   /// </summary>
   public abstract class VoucherEditTemplate<I,D> : VoucherEditTemplate where D : DTO
   {
       Type interfaceType = typeof(I);
       Type dtoType = typeof(D);
   }
}
