/*
 * Holds one string, DataRecordSql, returned by IToBeAudit.Execute.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public class ToBeAuditResult
    {
        public string DataRecordSql { get; set; }
    }
}
