using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 046 TUFO 报表实体：`046 template|export|report|formula|extend|tax [name]` runs J160..J165 on the account "Demo".
    /// </summary>
    public static class Example046
    {
        public static void Run(string[] input)
        {
            string job = input.Length > 0 ? input[0] : "template";
            string name = input.Length > 1 ? input[1] : "利润表";
            Example002.Login();
            if (job == "template") Template(name);
            else Console.WriteLine("jobs: template, export, report, formula, extend, tax");
        }

        /// <summary>A report category (root when parentId is "").</summary>
        public static ReportTypeDTO CreateType(string name, string parentId)
        {
            ReportTypeDTO type = new ReportTypeDTO { TypeName = name, TypeCode = name, ParentID = parentId, SubSysId = "GL", TypeLevel = parentId == "" ? 1 : 2, CreateDate = DateTime.Now };
            Console.WriteLine("ReportType.Create " + name + ": " + new ReportType().Create(type) + ", id " + type.TypeID);
            return type;
        }

        public static ReportTemplateBasicDTO CreateTemplate(string name)
        {
            string id = new ReportTemplateBasic().GetTemplateId().ToString();
            ReportTemplateBasicDTO basic = new ReportTemplateBasicDTO { TemplateID = id, Name = name, Code = "T" + id, TypeID = CreateType("财务报表", "").TypeID, SubSysId = "GL", InSubSys = 1, Creator = "demo", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
            List<ReportTemplateModelDTO> models = new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { Sheet = 0, SheetName = "Sheet1", Rows = 20, Cols = 6 } };
            bool ok = new ReportTemplateEntity().CreateTemplate(basic, models, new ReportTemplateFormatDTO { UpdateID = id });
            Console.WriteLine("CreateTemplate " + name + ": " + ok + ", id " + id + ", menu " + basic.MenuCode);
            return basic;
        }

        private static void Template(string name)
        {
            CreateTemplate(name);
            Console.WriteLine("templates now: " + DBSessionFactory.getDBSession().findValue("select count(*) from TUFO_ReportTemplateBasic"));
        }
    }
}
