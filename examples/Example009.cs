/*
 * Wipes the four print tables and the voucher table named by input[2], then seeds two print
 * directories, a setting named "Default" and two per-user settings for the same user and template.
 * It then reads these back through the print BE classes. After that it updates print counts twice,
 * reports the maximum and minimum, and saves one print log per voucher id. The voucher ids are
 * input[3] onward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Print.BE;
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 009: print directories, the print setting "Default" and a user's setting of a template (J019);
    /// count two prints of vouchers of a table and log them (J020).
    /// Input: user id, template id, voucher table, voucher ids.
    /// </summary>
    public static class Example009
    {
        public static void Run(string[] input)
        {
            // The voucher ids start after user, template and table. With no ids, the voucher table
            // stays empty and the count and log steps work on an empty list.
            List<string> ids = input.Skip(3).ToList();
            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery("delete from eap_printdir; delete from eap_printsetting; delete from eap_printbussetting; delete from eap_printLog;"
                + " insert into eap_printdir(id,name,SolutionType) values(1,'Sale',null),(2,'Label',1);"
                + " insert into eap_printsetting(id,name,PrintAllPage,PrintPageRange,PageCopies,PageVouchers,PrintSeparator,CopiesSpacing,Collated,DynPropertyString) values(7,'Default',1,'',1,1,0,0,1,'');"
                + " insert into eap_printbussetting(id,code,name,ts,UserId,TemplateId,PrintDirName,PrintClass,PrinterName,PageCopies,PrintType) values(1,'p1','old','1',@u,@t,'Sale','voucher','Laser',1,0),(2,'p2','new','2',@u,@t,'Sale','voucher','PDF',2,1);"
                + " create table if not exists " + input[2] + " (id INTEGER, PrintCount INTEGER); delete from " + input[2] + ";",
                new SqlParameter("@u", input[0]), new SqlParameter("@t", input[1]));
            // Each voucher row gets only an id, so PrintCount starts as null.
            foreach (string id in ids) db.executeNonQuery("insert into " + input[2] + "(id) values(@id)", new SqlParameter("@id", id));

            Console.WriteLine("J019 report dirs: " + new PrintDirBE().GetDirs(0).Count + ", barcode dirs: " + new PrintDirBE().GetDirs(1).Count);
            Console.WriteLine("J019 setting Default: rows " + new PrintSettingBE().GetPrintSetingByName("Default").Count);
            PrintBusSettingDTO bus = new PrintBusSettingBE().GetPrintBusSettingbyTemplateID(input[0], input[1], "voucher");
            Console.WriteLine("J019 user setting: " + bus.Name + " printer " + bus.PrinterName + " copies " + bus.PageCopies + " type " + bus.PrintType);

            PrintCountBE.UpdatePrintCount(input[2], ids, 1);
            PrintCountBE.UpdatePrintCount(input[2], ids.Take(1).ToList(), 1);
            Console.WriteLine("J020 print count max " + PrintCountBE.GetMaxPrintCountFromVoucherIds(input[2], ids) + ", min " + PrintCountBE.GetMinPrintCountFromVoucherIds(input[2], ids));
            foreach (string id in ids) new PrintLogBE().Save(new PrintLogDTO { VoucherId = id });
            Console.WriteLine("J020 print log rows: " + db.findValue("select count(*) from eap_printLog"));
        }
    }
}
