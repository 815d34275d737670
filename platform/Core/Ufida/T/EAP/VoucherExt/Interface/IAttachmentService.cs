// Stand-in (037): platform types of Ufida.T.EAP.VoucherExt.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.VoucherExt.Interface
{
    public interface IAttachmentService
    {
        dynamic DeleteAttachment(params object[] args);
        dynamic GetAttachmentListByAssociateID(params object[] args);
        dynamic UpdateAssociateID(params object[] args);
    }

    public class SearchPlan : Ufida.T.EAP.Domains.DTO
    {
        public dynamic SearchPlanItems { get; set; }
    }
}
