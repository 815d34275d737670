// Stand-in (037): the members of AccountStruct that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    public partial class AccountStruct
    {
        /// <summary>
        /// Most members here are dynamic: they accept a value of any type, and reads bind member
        /// access and conversions at run time, so a wrong use fails only when it runs.
        /// </summary>
        public dynamic Duration { get; set; }
        public dynamic Version { get; set; }
        public dynamic CState { get; set; }
        /// <summary>
        /// Typed object rather than dynamic, so a caller must cast the value before using it as a
        /// number or a string.
        /// </summary>
        public object AccountID { get; set; }
        public dynamic VersionNum { get; set; }
        public dynamic IDDBInstance { get; set; }
        public dynamic OpenCloudAppState { get; set; }
        public dynamic CloudOrganizationID { get; set; }
        /// <summary>
        /// The only value-typed member here: an int that reads 0 until set, so an unset value
        /// cannot be told from an explicit 0.
        /// </summary>
        public int TaxCate { get; set; }
        public dynamic Memo { get; set; }
        public dynamic AccountAdminName { get; set; }
        public dynamic Year { get; set; }
        /// <summary>
        /// Like AccountID, an object: reading it gets no run-time binding, so callers convert it
        /// themselves.
        /// </summary>
        public object TaxRate { get; set; }
        public dynamic CompanyName { get; set; }
        public dynamic Type { get; set; }
        public dynamic AccountPath { get; set; }
        public dynamic AccountAdminId { get; set; }
        public dynamic CompanyAbbre { get; set; }
        public dynamic CompanyAddress { get; set; }
        public dynamic Tel { get; set; }
        public dynamic CompanyZip { get; set; }
        public dynamic CompanyLawPresent { get; set; }
        public dynamic Bank { get; set; }
        public dynamic TaxNum { get; set; }
        public dynamic Fax { get; set; }
        public dynamic MadeDate { get; set; }
        public dynamic ImageType { get; set; }
        public dynamic IsUninstall { get; set; }
        public dynamic CompileVersion { get; set; }
        public dynamic BillNo { get; set; }
        public dynamic IDTenant { get; set; }
        public dynamic Industry { get; set; }
        public dynamic Region { get; set; }
        public dynamic ProductClass { get; set; }
        public dynamic DuduOrgId { get; set; }
    }
}
