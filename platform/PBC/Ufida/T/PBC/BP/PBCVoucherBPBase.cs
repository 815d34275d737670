/*
 * Business-process logic for piece-wage vouchers, generic over the voucher's BE, header DTO,
 * detail DTO and a third DTO type whose table serves relation lookups. Creating and the other
 * edits go through BusinessVoucherBpBase to the BE. The methods here add bulk import that keeps
 * going past a failing voucher, reference syncing via the BE's SyncReferenceInstance, a
 * code-uniqueness query, a period check, and a query for vouchers generated from a source voucher.
 * Both SQL queries filter by the BE's VoucherTypeCode, so each subclass sees only its own voucher
 * type in the shared PBC_PieceWageSettle table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.BE;
using Ufida.T.PBC.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.PBC.BP
{
    /// <summary>
    /// 计件工资单据BP基类：增删改审交给BE（PBCVoucherBEBase），另有导入、引用同步、单号与期间检查、拉单图谱。
    /// </summary>
    public abstract class PBCVoucherBPBase<BE, Dto, detailDto, sunDetailDto> : BusinessVoucherBpBase<BE, Dto>
        where BE : PBCVoucherBEBase<Dto, detailDto, sunDetailDto>, new()
        where Dto : PieceWageSettleDTO, new()
        where detailDto : PieceWageSettleDetailDTO, new()
        where sunDetailDto : Ufida.T.EAP.Domains.DTO, new()
    {
        /// <summary>单据是否可删改（没有下游薪资核算单）</summary>
        public virtual bool CheckExistWagesSettleVoucher(string ID, out string Tips)
        {
            // The base version always allows the change, with empty tips; subclasses override it
            // to look for downstream vouchers.
            Tips = string.Empty;
            return true;
        }

        /// <summary>逐张新增导入的单据；出错的按 ImportVoucherCode 记下其异常</summary>
        public virtual Dictionary<string, object> ImportVoucher(IList dtos, Dictionary<string, object> param)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // A null list gives an empty result rather than an exception.
            if (dtos == null) return result;
            foreach (Dto dto in dtos)
            {
                // Each voucher is created in its own try, so one failure does not stop the rest,
                // and successes add nothing to the result.
                try
                {
                    Create(dto);
                }
                catch (Exception ex)
                {
                    // The key is the ImportVoucherCode dynamic field as a string; if two failing
                    // vouchers share a code, only the later exception remains, each value being a
                    // one-item list.
                    result[Convert.ToString(dto.GetDynamicFieldValue("ImportVoucherCode"))] = new List<Exception> { ex };
                }
            }
            return result;
        }

        /// <summary>按单据的同步引用补全引用属性</summary>
        public virtual void SyncDtoProperty(Ufida.T.EAP.Domains.DTO dto, Ufida.T.EAP.Domains.DTO oldDto = null, bool withDetail = true)
        {
            Be.SyncReferenceInstance.SyncReferenceProperty(dto, oldDto, withDetail);
        }

        protected string GetVoucherTypeCode()
        {
            return Be.VoucherTypeCode;
        }

        /// <summary>本单据类型中，id 以外的单据是否已用了编号 code</summary>
        protected bool AdjustVoucherCodeIsExists(string code, string id)
        {
            // Counts rows with the same code and type but another id; a null code or id is sent as
            // an empty string, so a new voucher with no id clashes with any existing voucher of
            // that code.
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from PBC_PieceWageSettle where code=@code and VoucherTypeCode=@type and id<>@id",
                new SqlParameter("@code", code ?? ""), new SqlParameter("@type", Be.VoucherTypeCode), new SqlParameter("@id", id ?? ""))) > 0;
        }

        /// <summary>日期（或工资期间 id）不在已建的会计期间内时为真：需先建新年度期间</summary>
        protected bool IsNeedAddNewYearPeriod(string voucherDate, string wagesPeriodId)
        {
            // A wages-period id takes precedence, and the voucher date is checked only when no
            // period id is given.
            if (!string.IsNullOrEmpty(wagesPeriodId))
                return !PBCCommon.IsWagesPeriodInSysPeriods(PBCCommon.GetEnumItemByID(wagesPeriodId));
            return !PBCCommon.IsVoucherDateInSysPeriod(voucherDate);
        }

        /// <summary>拉单图谱：由来源单据 sourceVoucherID 生成的本类单据</summary>
        public virtual UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherTypeDto, string selectFields, string unknownParam, int relationPosition)
        {
            // The table name comes from sunDetailDto's table attribute; its SourceVoucherId
            // matches the source and IdPieceWageSettleDTO joins back to the header, while distinct
            // keeps one row per header when several details share the source.
            string table = TableAttribute.Of(typeof(sunDetailDto));
            return DBSessionFactory.getDBSession().findTable("select distinct a.* from PBC_PieceWageSettle a join " + table + " d on d.IdPieceWageSettleDTO=a.id where d.SourceVoucherId=@id and a.VoucherTypeCode=@type",
                new SqlParameter("@id", Convert.ToString(sourceVoucherID)), new SqlParameter("@type", Be.VoucherTypeCode));
        }
    }
}
