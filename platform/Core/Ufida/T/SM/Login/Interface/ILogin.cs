using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.Login.Interface
{
    /// <summary>
    /// 登录服务
    /// </summary>
    public partial interface ILogin
    {
        /// <summary>
        /// 令牌是否已登录
        /// </summary>
        bool IsLogined(string userName, string password, string accNum, string clientType, string token);

        /// <summary>
        /// 以账套号登录，登录后令牌即为会话
        /// </summary>
        UserInfo SimulationLoginByAccNum(string userName, string password, string accNum, string clientType, string token, DateTime loginDate);

        /// <summary>
        /// 用户已在别处登录时，以令牌重新登录并顶掉别处的登录
        /// </summary>
        void ReLogin(string accNum, string userName, string token);

        /// <summary>
        /// 注销令牌
        /// </summary>
        void UnRegister(string token, string clientType);

        /// <summary>
        /// 用户可登录的账套(列AccountID、AccountName、DsName)；用户名或密码不对时为空表
        /// </summary>
        System.Data.DataTable GetAccountsByUser(string userName, string password, string versionNo, bool isAdmin, string clientType, string token);
    }
}
