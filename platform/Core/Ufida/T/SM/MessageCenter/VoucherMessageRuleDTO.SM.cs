// Stand-in (037): the members of VoucherMessageRuleDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.MessageCenter.DTO
{
    public partial class VoucherMessageRuleDTO
    {
        public dynamic IdsMSTemplate { get; set; }
        public dynamic IdDalrevikSendContent { get; set; }
        public dynamic SMSTemplateDTO { get; set; }
        public dynamic DalrevikSendContent { get; set; }
        /// <summary>
        /// InternalMessage and SMS join Mail, declared in the other part of this partial class, as
        /// the rule's channel flags.
        /// </summary>
        public bool InternalMessage { get; set; }
        /// <summary>
        /// SearchWhere and SearchPlanID are dynamic, so they take values of any type.
        /// </summary>
        public dynamic SearchWhere { get; set; }
        public bool SMS { get; set; }
        public dynamic MessageContent { get; set; }
        public dynamic SearchPlanID { get; set; }
    }
}
