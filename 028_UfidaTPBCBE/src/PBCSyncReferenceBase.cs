/*
 * Fills the archive reference properties of a piece-wage settlement document at three levels: the
 * header, its detail rows and the rows nested under each detail. The inherited sync runs first,
 * then the header. When detail syncing is requested, all detail rows and then all nested rows are
 * gathered by reflection and synced level by level. For each level, SyncRows builds a map from
 * reference DTO type name to a comma-joined list of property names and passes it with the rows to
 * the inherited batch overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Ufida.T.PBC.DTO;

namespace Ufida.T.PBC.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 计件工资单据的引用同步基类（原程序缺失，按 056 的调用补写）：表头、表体、子表体上每个档案引用属性
    /// （有同名 Id 字段的 DTO 属性）按档案类型成批填充。
    /// </summary>
    public abstract class PBCSyncReferenceBase<Dto, detailDto, sunDetailDto> : AbstractSyncReference
        where Dto : PieceWageSettleDTO, new()
        where detailDto : PieceWageSettleDetailDTO, new()
        where sunDetailDto : DTO, new()
    {
        /// <summary>单据名称（取引用字段设置用）</summary>
        public abstract string SyncReferenceStrVoucherName { get; set; }

        public override void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool witDetail = true)
        {
            base.SyncReferenceProperty(newDTO, oldDTO, witDetail);
            // With no new DTO, or when NeedSyncReference says there is nothing to do, only the
            // base sync has run and no header or row sync follows.
            if (newDTO == null || !NeedSyncReference(newDTO))
            {
                return;
            }
            SyncRows(new List<DTO> { newDTO });
            if (!witDetail)
            {
                return;
            }
            List<DTO> details = Rows<detailDto>(newDTO);
            SyncRows(details);
            List<DTO> sunDetails = new List<DTO>();
            foreach (DTO detail in details)
            {
                sunDetails.AddRange(Rows<sunDetailDto>(detail));
            }
            SyncRows(sunDetails);
        }

        /// <summary>
        /// Passes null as the old DTO and keeps the default witDetail, so each item gets header,
        /// detail and nested-row sync.
        /// </summary>
        public override void SyncReferenceProperty(IList<DTO> dtoList)
        {
            foreach (DTO dto in dtoList)
            {
                SyncReferenceProperty(dto, null);
            }
        }

        /// <summary>同类行按“档案 DTO 名 → 属性名列表”成批同步。</summary>
        private void SyncRows(List<DTO> rows)
        {
            if (rows.Count == 0)
            {
                return;
            }
            Dictionary<string, string> fieldsInfo = new Dictionary<string, string>();
            // The field map is built from the first row's type only and used for the whole batch.
            foreach (PropertyInfo p in rows[0].GetType().GetProperties())
            {
                // A property qualifies when its type is a DTO, it has a setter, and the row type
                // also has a public instance property named Id plus its name, matched
                // case-insensitively. For example, Department qualifies if IdDepartment or
                // iddepartment exists.
                if (typeof(DTO).IsAssignableFrom(p.PropertyType) && p.CanWrite && rows[0].GetType().GetProperty("Id" + p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
                {
                    string name = p.PropertyType.Name;
                    // Several properties of one DTO type are joined under that type name: Maker
                    // and Auditor of type Person give Person → "Maker,Auditor".
                    fieldsInfo[name] = fieldsInfo.ContainsKey(name) ? fieldsInfo[name] + "," + p.Name : p.Name;
                }
            }
            SyncReferenceProperty(rows, fieldsInfo);
        }

        /// <summary>
        /// Collects the items of every public property whose type is assignable to
        /// IEnumerable&lt;T&gt; and whose value is not null, excluding strings, casting each item
        /// to DTO.
        /// </summary>
        private static List<DTO> Rows<T>(DTO dto)
        {
            List<DTO> rows = new List<DTO>();
            foreach (PropertyInfo p in dto.GetType().GetProperties())
            {
                if (typeof(IEnumerable<T>).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string) && p.GetValue(dto, null) is IEnumerable list)
                {
                    foreach (object row in list)
                    {
                        rows.Add((DTO)row);
                    }
                }
            }
            return rows;
        }
    }
}
