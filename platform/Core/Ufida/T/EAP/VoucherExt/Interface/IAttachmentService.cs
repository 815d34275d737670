// Stand-in (037): platform types of Ufida.T.EAP.VoucherExt.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.VoucherExt.Interface
{
    public interface IAttachmentService
    {
        void DeleteAttachment(string id, string associateId);
        IList<Ufida.T.EAP.VoucherExt.DTO.AttachmentInfo> GetAttachmentListByAssociateID(string associateId);
        void UpdateAssociateID(string oldAssociateId, string newAssociateId);
    }

    public class SearchPlan : Ufida.T.EAP.Domains.DTO
    {
        public virtual Ufida.T.EAP.QueryExt.DTO.SearchPlanItemCollection SearchPlanItems { get; set; }
    }
}
