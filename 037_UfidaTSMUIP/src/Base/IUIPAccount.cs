using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.UIP.Base
{
	/// <summary>
	/// 账户接口
	/// </summary>
	public interface IUIPAccount
	{
		/// <summary>
		/// 校验账套信息
		/// </summary>
		/// <param name="dto">账套信息</param>
		/// <param name="dataStatus">账套状态</param>
		bool Validate(AccInformationDTO dto, DataStatus dataStatus);
		/// <summary>
		/// 保存账户信息
		/// </summary>
		/// <param name="account">账户信息</param>
		/// <param name="data">数据信息</param>
		bool Save(AccountStruct account, object data);
		/// <summary>
		/// 判断指定注册步骤是否有效
		/// </summary>
		/// <param name="stepKey">注册步骤</param>
		bool IsStepUseFull(string stepKey);
	}
}
