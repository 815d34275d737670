using System.Web;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 表示REST给前端授权方式的接口
    /// </summary>
    public interface IRestAuthorization
    {
        /// <summary>
        /// 处理请求。根据前端需求返回执行结果/授权结果
        /// </summary>
        /// <param name="context"><see cref="RestContext"/></param>
        /// <returns>执行结果，根据前端的需求不同，返回给前端的内容不同</returns>
        object Invoke(RestContext context);

        /// <summary>
        /// 获取当前授权的TOKEN
        /// </summary>
        /// <returns></returns>
        string GetToken();

        /// <summary>
        /// 重新授权
        /// </summary>
        /// <returns></returns>
        bool ReAuthorization();

        /// <summary>
        /// 授权
        /// </summary>
        /// <returns></returns>
        bool Authorization();
        /// <summary>
        /// 取消授权
        /// </summary>
        /// <returns></returns>
        bool Unauthorization();

    }

}
