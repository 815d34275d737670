using System;
using System.Reflection;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 服务定位器。
    /// 根据协议采用的规则（缺省方式或者服务已经定义的方式）动态得到/创建出相应的服务实例，并对参数进行设置。
    /// </summary>
    /// <remarks>
    /// <beforeinfo>
    /// 可以采用约定的方式：约定资源名称，操作方法，这样切换定位到特定的服务实现类；
    /// 也可以采用开放的协议方式，如通过资源名称+方法名（约定或者配置）来定位对应的实现
    /// </beforeinfo>
    /// <importantNote>定位出来的服务，需要提供接口供调用者设置方法参数信息，及处理结果信息
    /// 服务类型，方法名称，需要提供属性，供调用者访问
    /// 得到该方法的参数类型信息
    /// 设置方法体内参数的值
    /// 处理方法结果
    /// </importantNote>
    /// </remarks>
    public interface IRestServiceLocator
    {
        /// <summary>
        /// 得到或设置正在构造的服务的环境上下文信息
        /// </summary>
        RestContext Context { get; set; }

        /// <summary>
        /// 得到接口类及服务类，方法信息
        /// </summary>
        /// <returns></returns>
        ServiceReflectionInfo Locate();
        /// <summary>
        /// 得到服务接口类及服务实现类。
        /// </summary>
        /// <remarks>返回大小为2的数组（类型），第一个元素是接口类型，第二个元素是服务实现类类型</remarks>
        /// <returns>获取到的类型</returns>
        Type[] LocateInterface();
        /// <summary>
        /// 方法实现函数，根据方法名称和参数信息，查找对应的方法体
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns></returns>
        MethodInfo LocateMethod(Type interfaceType);
    }
}
