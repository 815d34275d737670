/*
 * Accepts every member type option change: Validate returns true for any value and status and has
 * no side effects.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Dal;


namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
	/// <summary>
	/// 会员类型启用验证器
	/// </summary>
	public class AADRMEValidatorForMemberType : IOptionValidator
	{
		#region IOptionValidator 成员

		public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
		{
			return true;
		}
		#endregion
	}
}
