/*
 * Reads voucher types through NewDTOPersister and, when that returns null, through an object that
 * ServiceStandIn.Create builds for the interface. Members with no local logic go straight to that
 * object. Yes/no flags are integer columns of the type's row, found by code. New voucher numbers
 * are the type code, a dash and a zero-padded serial one above the highest already used.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.SM.VoucherSetting.Service
{
    /// <summary>
    /// 单据类型：FindFirst、FindList、FindTable 按条件，FindByCode、FindById 按编码、ID 读 SM_VoucherType（如对账按 VoucherTypeDTO.VoucherName 取单据类型），
    /// 审批流、审核、自动编码(isautocreate)与信用控制的标志按编码读其列（信用控制也写；审核设置的改变见 VoucherTypeService.Audit.cs）；新编号按类型编码加流水号（流水号长度见 GetOrdinalNumberLength）；没有这样的行，以及其余的问题（编码规则，此处没有），由服务替身回答。
    /// </summary>
    public partial class VoucherTypeService : IVoucherTypeService
    {
        private readonly IVoucherTypeService standIn = (IVoucherTypeService)ServiceStandIn.Create(typeof(IVoucherTypeService));

        public VoucherTypeDTO FindFirst(out int totalCount, VoucherTypeDTO dto, string whereOql, int level)
        {
            // The fallback runs only when GetFirst returns null, and totalCount then holds
            // whatever the fallback sets.
            return (VoucherTypeDTO)new NewDTOPersister().GetFirst(out totalCount, dto, new OqlCommand(null, whereOql)) ?? standIn.FindFirst(out totalCount, dto, whereOql, level);
        }

        public VoucherTypeDTO FindByCode(string code) { return (VoucherTypeDTO)new NewDTOPersister().SearchByCode(new VoucherTypeDTO(), code) ?? standIn.FindByCode(code); }
        public VoucherTypeDTO FindById(object id) { return (VoucherTypeDTO)new NewDTOPersister().SearchByID(new VoucherTypeDTO(), id) ?? standIn.FindById(id); }
        public bool IsAutoEncoding(string code) { return GetFlag("isautocreate", code); }

        /// <summary>单据类型的新编号：类型编码-流水号（长度为类型的 serialnolength，默认 4 位），接着单据表中此前缀的最大流水号</summary>
        public string GetNewAutoCode(string voucherTypeCode, EAP.Domains.DTO voucherDto)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // The type code is trimmed so spaces never enter the prefix. GetOrdinalNumberLength
            // also trims, so both look up the same type.
            string prefix = voucherTypeCode.Trim() + "-";
            int last = 0, number;
            // The table name is read from the Table attribute of the DTO's runtime type, and every
            // code starting with the prefix is gathered.
            foreach (System.Data.DataRow row in db.findDataTable("select code from " + TableAttribute.Of(voucherDto.GetType()) + " where code like @prefix", new SqlParameter("@prefix", prefix + "%")).Rows)
            {
                // A suffix that does not parse as an integer is skipped. For example, codes
                // SO-0007, SO-0012 and SO-A1 leave last at 12.
                if (int.TryParse(row[0].ToString().Substring(prefix.Length), out number) && number > last) last = number;
            }
            // With last 12 and length 4 this gives SO-0013, and with no matching codes it gives
            // SO-0001. PadLeft never truncates, so a serial longer than the length keeps all its
            // digits.
            return prefix + (last + 1).ToString().PadLeft(GetOrdinalNumberLength(voucherTypeCode), '0');
        }

        public System.Collections.IList FindList(string whereOql) { return new NewDTOPersister().Search(new VoucherTypeDTO(), new OqlCommand(null, whereOql)); }
        public UFTable FindTable(string whereOql) { return new NewDTOPersister().SearchTable(new VoucherTypeDTO(), new OqlCommand(null, whereOql)); }
        public bool IsNeedWorkFlow(string code) { return GetFlag("IsNeedWorkFlow", code); }
        public bool IsNeedAudit(string code) { return GetFlag("IsNeedAudit", code); }
        public void SetVoucherCodingVisibleByCode(string code, bool visible) { standIn.SetVoucherCodingVisibleByCode(code, visible); }
        public void SetVoucherAudingVisibleByCode(string code, bool visible) { standIn.SetVoucherAudingVisibleByCode(code, visible); }
        public bool IsCreditControl(string code) { return GetFlag("IsCreditControl", code); }
        public void SetIsCreditControl(string code, bool value) { SetFlag("IsCreditControl", code, value); }
        public void DoCodeConcurrent(string voucherTypeCode, EAP.Domains.DTO voucherDto) { standIn.DoCodeConcurrent(voucherTypeCode, voucherDto); }
        public void DoBreakNumberCode(string voucherTypeCode, EAP.Domains.DTO voucherDto) { standIn.DoBreakNumberCode(voucherTypeCode, voucherDto); }
        public VoucherTypeDTO GetCodeRule(string voucherTypeCode) { return standIn.GetCodeRule(voucherTypeCode); }

        /// <summary>单据类型的流水号长度：其 serialnolength（按去空格的编码），没有时 4 位</summary>
        public int GetOrdinalNumberLength(string voucherTypeCode)
        {
            object length = DBSessionFactory.getDBSession().findValue("select serialnolength from SM_VoucherType where code=@code", new SqlParameter("@code", voucherTypeCode.Trim()));
            return length == null || length == DBNull.Value ? 4 : Convert.ToInt32(length);
        }

        /// <summary>单据类型的标志列（没有这一行时为否）</summary>
        private static bool GetFlag(string column, string code)
        {
            // The column name is joined into the SQL text while code is passed as a parameter; the
            // callers in this class pass only fixed column names.
            object value = DBSessionFactory.getDBSession().findValue("select " + column + " from SM_VoucherType where code=@code", new SqlParameter("@code", code));
            // Only an integer value of exactly 1 counts as true. A value of 0, any other number,
            // NULL or a missing row all give false.
            return value != null && value != DBNull.Value && Convert.ToInt32(value) == 1;
        }

        private static void SetFlag(string column, string code, bool value)
        {
            // True is stored as 1 and false as 0, which matches what GetFlag treats as set.
            DBSessionFactory.getDBSession().executeNonQuery("update SM_VoucherType set " + column + "=@value where code=@code", new SqlParameter("@value", value ? 1 : 0), new SqlParameter("@code", code));
        }
    }
}
