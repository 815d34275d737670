/*
 * Minimal IUIPAccount implementation for account creation: SaveToCache is a virtual method with an
 * empty body, and IsStepUseFull reports every step key as usable.
 */
using System.Collections.Generic;
using Ufida.T.EAP.UIP;
using Ufida.T.SM.Account.Provider;
using Ufida.T.Tool;
using Ufida.T.SM.AccountInfo.DTO;
using AjaxPro;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Lock.Interface;
using Ufida.T.EAP.UIP.Base;
using Ufida.T.SM.AccountInfo.Bll;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP.Base
{
    public partial class CreateAccountBase : Ufida.T.EAP.UIP.Base.BasePage, IUIPAccount
    {
        /// <summary>
        /// 将数据存放到缓存中
        /// </summary>
        /// <param name="dtoList">要缓存的DTO</param>
        [AjaxMethod]
        public virtual void SaveToCache(string key, IList<AccInformationDTO> dtoList)
        {
        }

        public bool IsStepUseFull(string stepKey)
        {
            return true;
        }
    }
}
