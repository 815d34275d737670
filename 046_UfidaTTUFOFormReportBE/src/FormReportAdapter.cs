/*
 * Builds one report DTO per table row, in row order, each filled from its own row; the UFTable
 * overload unwraps and delegates to the DataTable one.
 */
namespace Ufida.T.TUFO.FormReport.BE
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Portal.Interface;
    using Ufida.T.TUFO.FormReport.DTO;

    /// <summary>
    /// 表到实体的适配：每行一个 T，按列名填入同名属性。T must derive from ReportAbstractDTO.
    /// </summary>
    public class FormReportAdapter<T> where T: ReportAbstractDTO
    {
        public FormReportAdapter()
        {
        }

        public static List<T> AdaptToList(UFTable table)
        {
            // A null UFTable becomes a null DataTable, which yields an empty list.
            return AdaptToList(table == null ? null : table.DataTable);
        }

        public static List<T> AdaptToList(DataTable table)
        {
            List<T> list = new List<T>();
            if (table == null)
            {
                return list;
            }
            foreach (DataRow row in table.Rows)
            {
                // T needs a public parameterless constructor, or this throws at run time.
                T dto = Activator.CreateInstance<T>();
                dto.ToSetDataRow(row);
                list.Add(dto);
            }
            return list;
        }
    }
}
