/*
 * Guards changes to the member option. In Edit status it throws a BusinessException if
 * EAP_AccInformation has UMember set to 1. It then runs each validator from UaUtil.SMUtil, so only
 * exceptions block a change.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
	/// <summary>
	/// 
	/// </summary>
	public class AADRMEValidator : IOptionValidator
	{		
		#region IOptionValidator 成员

		/// <summary>
		/// 会员——启用功能改前检查
		/// </summary>
		/// <param name="accInformationDto"></param>
		/// <param name="dataStatus"></param>
		/// <returns></returns>
		public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
		{
			IList<object> listT = UaUtil.SMUtil(GetType().FullName, null);

			if (dataStatus == DataStatus.Edit) //进入改前检查
			{
				int  usmcount= DBSessionFactory.getDBSession().getCount("EAP_AccInformation", "Name='UMember' AND Value=1");

				if (usmcount >= 1 )
				{
					throw new BusinessException("已启用U会员，不能反启用该选项");					
				}
			}


			// Each entry is cast to IValidator, so any other type throws; the results are
			// discarded.
			foreach (IValidator item in listT)
			{
				(item as IOptionValidator).Validate(accInformationDto, dataStatus);
			}
			return true;

		}
		#endregion
	}
	}
