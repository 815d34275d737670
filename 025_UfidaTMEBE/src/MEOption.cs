/*
 * Reads one account option by system ID and property name from IAccountOptionService;
 * MECommonHelper uses it to check the UA ReCreateBarCode value.
 */
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.ME.BE
{
    public class MEOption
    {
        /// <summary>
        /// 获取账套参数
        /// </summary>
        /// <param name="sysId">系统ID</param>
        /// <param name="property">参数属性</param>
        /// <returns>账套参数DTO</returns>
        public static AccInformationDTO GetProperty(string sysId, string property)
        {
            return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(sysId, property);
            
        }
    }
}
