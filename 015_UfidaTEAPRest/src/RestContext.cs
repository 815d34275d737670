/*
 * Holds the state of one rest call: the version, the base and authorization info, the parsed calls
 * and the call being run, the uploaded files, and the render that writes the response. The request
 * parsers or the describer handlers fill it, and the handlers, authorization and service runner
 * read it. The HTTP context is not stored; it is read from the ambient request each time.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Web.Script.Serialization;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// Rest调用上下文
    /// </summary>
    public class RestContext
    {
        /// <summary>
        /// 获取请求的HttpContext
        /// </summary>
        [ScriptIgnore]
        public HttpContext HttpContext
        {
            // Reads HttpContext.Current on every access, so it is null outside a request thread.
            get
            {
                return HttpContext.Current;
            }
        }


        /// <summary>
        /// 获取呈现的rest呈现器
        /// </summary>
        [ScriptIgnore]
        public IRestRender RestRender { get; set; }

        /// <summary>
        /// Rest调用版本,v1
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Rest调用基本信息
        /// </summary>
        public RestContextBaseInfo BaseInfo { get; set; }

        /// <summary>
        /// Rest调用授权信息,如有
        /// </summary>
        public RestContextAuthorizationInfo AuthorizationInfo { get; set; }

        /// <summary>
        /// 调用信息
        /// </summary>
        public List<RestContextCallInfo> CallInfos { get; set; }

        /// <summary>
        /// 当前调用信息
        /// </summary>
        public RestContextCallInfo CurrentCallInfo { get; set; }

        /// <summary>
        /// 上传文件列表
        /// </summary>
        public List<string> UploadFiles { get; set; }


        /// <summary>
        /// Round-trips the context through RestSerializer text and JsonParser.Dynamic. The result
        /// is a separate object built from whatever the serializer writes, not a live view.
        /// </summary>
        public object ToDynamic()
        {
            var dict = JsonParser.Dynamic(RestSerializer.Serialize(this));
            return dict;
        }
    }
}
