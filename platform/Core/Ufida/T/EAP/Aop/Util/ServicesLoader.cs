using System;
using System.Collections;
using System.Linq;

namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>
    /// 服务加载器：程序集中实现服务接口(Ufida.T.*)的类，与ServiceFactory注册表所见相同(同一接口取注册表选中的类)。
    /// 普通服务以对外名称为键，如Ufida.T.EAP.Mutex.Interface.IMutex为lanmeria.EAP.Mutex.Mutex；
    /// REST服务以对外名称的末段为键，如Mutex。键不区分大小写
    /// </summary>
    public static class ServicesLoader
    {
        private static Hashtable _normalServices;
        private static Hashtable _restServices;

        public static Hashtable getNormalServices()
        {
            Load();
            return _normalServices;
        }

        public static Hashtable getRestServices()
        {
            Load();
            return _restServices;
        }

        private static void Load()
        {
            if (_restServices != null) return;
            Hashtable normal = new Hashtable(StringComparer.OrdinalIgnoreCase);
            Hashtable rest = new Hashtable(StringComparer.OrdinalIgnoreCase);
            var classes = ServiceFactory.ProgramTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.Assembly.FullName).ThenBy(t => t.FullName);
            foreach (Type t in classes)
            {
                foreach (Type i in t.GetInterfaces().Where(i => i.IsPublic && i.FullName.StartsWith("Ufida.T.")))
                {
                    string name = GetOutsideName(i.FullName);
                    string shortName = name.Substring(name.LastIndexOf('.') + 1);
                    ServiceInfo si = new ServiceInfo { Name = i.FullName, ServiceClassType = t };
                    if (!normal.ContainsKey(name)) normal[name] = si;
                    if (!rest.ContainsKey(shortName)) rest[shortName] = si;
                }
            }
            _normalServices = normal;
            _restServices = rest;
        }

        /// <summary>
        /// 对外部署名称：Ufida.T换为lanmeria，去掉.Interface，接口名去掉前缀I及Service
        /// </summary>
        private static string GetOutsideName(string interfaceName)
        {
            string[] parts = interfaceName.Replace("Ufida.T", "lanmeria").Replace(".Interface.", ".").Split('.');
            string typeName = parts[parts.Length - 1];
            parts[parts.Length - 1] = (typeName.StartsWith("I") ? typeName.Substring(1) : typeName).Replace("Service", "");
            return string.Join(".", parts);
        }
    }
}
