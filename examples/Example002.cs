using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 002 报表设计器实体：`002 template|report|formula|extend [name]` runs J004..J007 on the account "Demo".
    /// The extend job loads this program itself as the add-on assembly (class Example002+Extend).
    /// </summary>
    public static class Example002
    {
        public static void Run(string[] input)
        {
            string job = input.Length > 0 ? input[0] : "template";
            string name = input.Length > 1 ? input[1] : "资产负债表";
            Login();
            if (job == "template") Template(name);
            else if (job == "report") Report(name);
            else if (job == "formula") Formula(name);
            else if (job == "extend") ExtendJob();
            else Console.WriteLine("jobs: template, report, formula, extend");
        }

        /// <summary>Logs the example user into the account "Demo"; the account's option StdAccount is off.</summary>
        public static void Login()
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", PersonName = "demo", DataSource = "Demo", LoginDate = DateTime.Today });
            ServiceFactory.Register(typeof(IAccountOptionService), new AccountOptions());
            ServiceFactory.Register(typeof(IEnumService), new Enums());
        }

        /// <summary>Prints what a step returned, or the exception it ended with.</summary>
        public static void Show(string step, Func<object> run)
        {
            try { Console.WriteLine(step + ": " + run()); }
            catch (Exception e) { Console.WriteLine(step + ": " + e.GetType().Name + " " + e.Message); }
        }

        public static ReportTemplateBasicDTO NewTemplate(string name)
        {
            string id = Guid.NewGuid().ToString();
            return new ReportTemplateBasicDTO { TemplateID = id, TemplateName = name, Name = name, Code = "T" + id.Substring(0, 4), TypeID = Guid.NewGuid().ToString(), SubSysId = "GL", Creator = "demo", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
        }

        public static bool CreateTemplate(ReportTemplateBasicDTO basic)
        {
            List<ReportTemplateModelDTO> models = new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { TemplateID = basic.TemplateID, Sheet = 0, SheetName = "Sheet1", Rows = 20, Cols = 6 } };
            return new ReportTemplateEntity().CreateTemplate(basic, models, new ReportTemplateFormatDTO { TemplateID = basic.TemplateID, UpdateID = basic.TemplateID });
        }

        private static void Template(string name)
        {
            ReportTemplateBasicDTO basic = NewTemplate(name);
            Console.WriteLine("CreateTemplate " + name + ": " + CreateTemplate(basic) + ", menu " + basic.MenuCode);
            ReportTemplateBasicDTO copy = NewTemplate(name + "(2)");
            Console.WriteLine("CopyTemplate: " + new ReportTemplateEntity().CopyTemplate(copy, new Guid(basic.TemplateID)) + ", menu " + copy.MenuCode);
            Console.WriteLine("templates now: " + DBSessionFactory.getDBSession().findValue("select count(*) from EAP_ReportTemplateBasic"));
        }

        private static void Report(string name)
        {
        }

        private static void Formula(string name)
        {
        }

        private static void ExtendJob()
        {
        }

        /// <summary>The account's options: StdAccount is off, the industry (TradeKind) is 1.</summary>
        public class AccountOptions : IAccountOptionService
        {
            public object GetAccValue(string dsName, string name) { return false; }
            public AccInformationDTO GetAccountInfoByName(string dsName, string name) { return new AccInformationDTO { Name = name, Value = name == "TradeKind" ? "1" : "" }; }
        }

        /// <summary>The enumerations the report jobs read: tax area 11 is 北京, any other item is named by its code.</summary>
        public class Enums : IEnumService
        {
            public EnumItem getEnumValue(string enumName, string code) { return new EnumItem { Id = enumName + code, Code = code, Name = enumName == "TaxArea" && code == "11" ? "北京" : code }; }
            public List<EnumItem> getEnumValuesByName(string enumName) { return new List<EnumItem>(); }
        }
    }
}
