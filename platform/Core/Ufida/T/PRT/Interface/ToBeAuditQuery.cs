/*
 * Carries ToBeAuditName, from whose leading letters ToBeAuditDispatcher picks the module.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public class ToBeAuditQuery
    {
        public string ToBeAuditName { get; set; }
    }
}
