/*
 * Builds deliver-tool DataRows whose columns come from the conversion's own property lists and
 * feeds them to ConvertDeliveryFromDeliverTool. It then prints each delivery line and the source
 * voucher codes gathered on the delivery. Row reads those non-public lists by reflection, so the
 * rows follow whatever columns the conversion reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.LM.DTO;
using Ufida.T.UA.LM;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 049: convert deliver-tool rows into a delivery (J184). Input: the transport document number, then one source voucher code per
    /// detail row, e.g. `T001 SO1 SO1 SO2`. The rows hold the columns the conversion reads (its own property lists).
    /// </summary>
    public static class Example049
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "demo", DataSource = "example" });
            FromDeliverToolToLMDelivery convert = new FromDeliverToolToLMDelivery();
            DataRow head = Row(convert, "ConvertHeadProperties");
            // Every head column gets its own name as its value, except IsMarkDelivery, which gets
            // false.
            foreach (DataColumn c in head.Table.Columns) head[c] = c.ColumnName == "IsMarkDelivery" ? false : c.ColumnName;
            head["TransDocNo"] = input[0];
            List<DataRow> details = new List<DataRow>();
            for (int i = 1; i < input.Length; i++)
            {
                DataRow d = Row(convert, "ConvertDetailProperties");
                // The source code doubles as the source id, and the input position is the id. For
                // example, SO1 SO1 SO2 gives ids 1, 2 and 3, with two rows sharing SO1.
                d["TransDocNo"] = input[0]; d["SourceVoucherCode"] = input[i]; d["SourceVoucherId"] = input[i]; d["id"] = i;
                details.Add(d);
            }
            DeliveryDTO delivery = new DeliveryDTO();
            convert.ConvertDeliveryFromDeliverTool(head, details, delivery);
            foreach (DeliveryDetailDTO d in delivery.DeliveryDetailDTOs) Console.WriteLine(d.Code + " " + d.sourceVoucherCode + " " + d.TransDocNo + " " + d.ElecOrderFlag.Id);
            Console.WriteLine("source vouchers: " + string.Join(",", (IList<string>)delivery.GetDynamicFieldValue("ListSourceVoucherCode")));
        }

        private static DataRow Row(FromDeliverToolToLMDelivery convert, string properties)
        {
            DataTable table = new DataTable();
            // A column listed twice is added once. id, SourceVoucherId and SourceVoucherCode are
            // added when the list lacks them, because Run writes them on every detail row.
            foreach (string c in (List<string>)typeof(FromDeliverToolToLMDelivery).GetProperty(properties, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(convert, null))
                if (!table.Columns.Contains(c)) table.Columns.Add(c, typeof(object));
            foreach (string c in new[] { "id", "SourceVoucherId", "SourceVoucherCode" })
                if (!table.Columns.Contains(c)) table.Columns.Add(c, typeof(object));
            // Each call builds a new table, so every returned row has its own table.
            return table.Rows.Add();
        }
    }
}
