/*
 * Carries a located service interface, its implementing class and one of its methods as three
 * settable properties with no behavior.
 */
using System;
using System.Reflection;

namespace Ufida.T.EAP
{
    /// <summary>
    /// 定位出的服务接口、实现类及方法（015的IRestServiceLocator不引用Aop.Util，故在此命名空间）
    /// </summary>
    public class ServiceReflectionInfo
    {
        public Type InterfaceType { get; set; }

        public Type ServiceClassType { get; set; }

        public MethodInfo MethodInfo { get; set; }
    }
}
