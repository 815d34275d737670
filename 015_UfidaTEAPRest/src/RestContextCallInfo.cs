using System.Collections.Generic;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 调用信息
    /// </summary>
    public class RestContextCallInfo
    {
        /// <summary>
        /// /RestService/User/<userId>/Add + path 参数,与调用方式相关
        /// get方式调用与ArgsString类似，POST与ArgsBody类似，以path为准 /RestService User/1234/Add
        /// Method://User/<userId>/Add
        /// Interface://User/<userId>
        /// </summary>
        public string MethodParamValue { get; set; }

        /// <summary>
        /// interface:封装服务类型Service类 + path参数,与调用方式相关
        /// get方式调用与ArgsString类似，POST与ArgsBody类似，则以path为准 /RestService User/1234
        /// </summary>
        public string InterfaceParamValue { get; set; }

        /// <summary>
        /// /RestService/User/<userId>/Add中的资源名称，调用后赋值，如User
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// /RestService/User/<userId>/Add中的方法名称，调用后赋值，如Add
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// /RestService/User/<userId>中的接口名称，如User
        /// 并以管道符号拼接方法名称，如Add后为User.Add
        /// </summary>
        public string InterfaceName { get; set; }

        /// <summary>
        /// 方法参数列表
        /// </summary>
        public Dictionary<string, string> Arguments { get; set; }

        /// <summary>
        /// 是否是获取token
        /// </summary>
        public bool IsGetToken { get; set; }

        /// <summary>
        /// 是否是退出登录
        /// </summary>
        public bool IsLogout { get; set; }

        /// <summary>
        /// 是否重新登录
        /// </summary>
        public bool IsRelogin { get; set; }

        /// <summary>
        /// 是否是正常的Rest服务调用
        /// </summary>
        public bool IsRestService { get; set; }

        /// <summary>
        /// 是否是连通性测试
        /// </summary>
        public bool IsConnectTest { get; set; }
    }
}
