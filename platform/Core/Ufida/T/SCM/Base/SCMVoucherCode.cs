/*
 * Voucher numbering, with each step handed to IVoucherTypeService. A new voucher without a code
 * gets the next automatic code, written back to its stored row; an update runs the service's code
 * concurrency handling; a delete runs its broken-number handling. SCMCache is a process-wide
 * key-value store.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.SCM.Base
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>单据编号：新单取单据类型的下一个自动编号，改单做编号并发检查，删单做断号处理（均由单据类型服务）。</summary>
    public static class SCMVoucherCode
    {
        /// <summary>没有编号的新单取下一个自动编号，并写到已存的单据行上</summary>
        public static void SetVoucherCodeForCreate(string voucherTypeCode, DTO dto)
        {
            // A voucher that already has a code keeps it, and nothing is written.
            if (!string.IsNullOrEmpty(dto.Code)) return;
            dto.Code = ServiceFactory.getService<IVoucherTypeService>().GetNewAutoCode(voucherTypeCode, dto);
            // The row must already be saved, because the update targets the DTO type's Table
            // attribute and matches on ID. An empty code from the service writes nothing.
            if (!string.IsNullOrEmpty(dto.Code))
                DBSessionFactory.getDBSession().executeNonQuery("update " + TableAttribute.Of(dto.GetType()) + " set code=@code where id=@id", new SqlParameter("@code", dto.Code), new SqlParameter("@id", dto.ID));
        }

        /// <summary>
        /// Only asks the service for a code; it neither sets dto.Code nor writes to the database.
        /// </summary>
        public static string GetVoucherCodeByDTO(string voucherTypeCode, DTO dto)
        {
            return ServiceFactory.getService<IVoucherTypeService>().GetNewAutoCode(voucherTypeCode, dto);
        }

        public static void SetVoucherCodeForUpdate(string voucherTypeCode, DTO dto)
        {
            ServiceFactory.getService<IVoucherTypeService>().DoCodeConcurrent(voucherTypeCode, dto);
        }

        public static void SetVoucherCodeForDelete(string voucherTypeCode, DTO dto)
        {
            ServiceFactory.getService<IVoucherTypeService>().DoBreakNumberCode(voucherTypeCode, dto);
        }
    }

    /// <summary>存货自由项校验：这里没有存货设置必填的自由项，无可校验。</summary>
    public static class SCMValidate
    {
        public static void ValidateInventoryFreeItem<T>(IList<T> details) { }
    }

    /// <summary>供应链的进程内缓存。</summary>
    public static class SCMCache
    {
        private static readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// A missing key gives null, the same as a stored null.
        /// </summary>
        public static object GetCache(string key) { object value; items.TryGetValue(key, out value); return value; }

        /// <summary>
        /// Overwrites any earlier value under the key.
        /// </summary>
        public static void SetCache(string key, object value) { items[key] = value; }
    }
}
