/*
 * Holds one warning module's settings as public fields, filled from Module attributes in the menu
 * configuration and used to locate its data and count methods by reflection.
 */
namespace Ufida.T.UIP.ForcastWarning
{
    public class WarningConfigInfo
    {
        public string WarningParameterName;
        public string WarningParameterName_UIP;
        public string WarningParameterCode;
        public string ColumnSetSolutionName;
        public bool NeedJump;
        public string WarningBusinessCode;
        public string InterfaceAssemblyName;
        public string ServiceInterfaceName;
        public string GetCountMethodName;
        public string GetDataMethodName;
    }
}
