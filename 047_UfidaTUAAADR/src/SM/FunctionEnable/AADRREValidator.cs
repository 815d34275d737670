/*
 * Validates the store option. When the option is being set to "0" while the SM NetShop function
 * has an enable period, it returns true without running the registered validators. Otherwise each
 * validator from UaUtil.SMUtil runs in turn. They can block only by throwing, since every path
 * returns true.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.Aop;


namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
	/// <summary>
	/// 
	/// </summary>
	public class AADRREValidator : IOptionValidator
	{		
		#region IOptionValidator 成员

		/// <summary>
		/// 改前检查
		/// </summary>
		/// <param name="accInformationDto"></param>
		/// <param name="dataStatus"></param>
		/// <returns></returns>
		public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
		{
		    var accountInfoDTO = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo("SM", "NetShop");
            string netshop = "0";
            // A missing NetShop entry leaves netshop at "0".
            if (accountInfoDTO != null)
            {
                if (!accountInfoDTO.idEnablePeriod.ToString().Equals(string.Empty) ||
                    accountInfoDTO.idEnablePeriod.ToString().Length > 0)
                {
                    netshop = "1";
                }
            }
            if (accInformationDto.Value == "0" && netshop == "1")
            {
                return true;
            }
            IList<object> listT = UaUtil.SMUtil(this.GetType().FullName, null);
		    foreach (IValidator item in listT)
			{
				(item as IOptionValidator).Validate(accInformationDto, dataStatus);
			}
            return true;
		}
		#endregion
	}
}
