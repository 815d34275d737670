/*
 * Reports which report modules are usable for the current account set. The static constructor
 * fills modulesEnumItems once from the "TufoReportInModule" enum, mapping each item's name to its
 * code, and every instance reads that shared dictionary through ModulesEnumItems. The instance
 * methods ask the IFunctionEnable service, obtained as each instance is built, whether account
 * parameters are switched on. "TUFO" or "StdAccount" enables GL, and "MultiCompany" enables MC.
 */
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.TUFO.FormReport.BE
{
	public class ModulesOfTufoHelper
	{
        static Dictionary<string, string> modulesEnumItems;
        public Dictionary<string, string> ModulesEnumItems { get { return modulesEnumItems; } }
        static ModulesOfTufoHelper()
        {
            modulesEnumItems = new Dictionary<string, string>();
            if(modulesEnumItems.Keys.Count==0)
            {
                var it = ServiceFactory.getService<IEnumService>().getEnumValuesByName("TufoReportInModule");
                foreach (EnumItem ei in it)
                {
                    modulesEnumItems.Add(ei.Name, ei.Code);
                }
            }
        }
		public ModulesOfTufoHelper()
		{
            
		}

        public string GetModulesStringByFunctionEnabled()
        {
            StringBuilder module = new StringBuilder();
            // Starting with an empty quoted item keeps the list non-empty and comma-joined. With
            // only MultiCompany on, the result is "'','MC'".
            module.Append("''");

            if (checkAccountInfo("TUFO") || checkAccountInfo("StdAccount"))
            {
                module.Append(",'GL'");
            }
            if (checkAccountInfo("MultiCompany"))
            {
                module.Append(",'MC'");
            }
            return module.ToString();
        }
        public bool CheckModuleStringByFunctionEnabled(string module)
        {
            // Codes other than "GL" and "MC" always return false.
            switch (module)
            {
                case "GL":
                    if (checkAccountInfo("TUFO") || checkAccountInfo("StdAccount"))
                    {
                        return true;
                    }
                    break;
                case "MC":
                    if (checkAccountInfo("MultiCompany"))
                    {
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 查询是否启用了该模块对应的账套参数
        /// </summary>
        private bool checkAccountInfo(string infoname)
        {
            AccInformationDTO info = functionEnableService.GetAccountInfo(string.Empty,infoname);
            // A missing parameter counts as disabled, and only the exact value "1" counts as
            // enabled.
            if (info == null || info.Value != "1")
            {
                return false;
            }
            return true;
        }

        private IFunctionEnable functionEnableService = ServiceFactory.getService<IFunctionEnable>();
		
	}
}
