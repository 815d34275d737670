using System;

namespace Ufida.T.EAP.Aop.Util
{
    /// <summary>
    /// 服务信息：服务接口名称及实现类
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// 服务接口名称(Type.GetInterface可用)
        /// </summary>
        public string Name { get; set; }

        public Type ServiceClassType { get; set; }
    }
}
