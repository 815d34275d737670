/*
 * Declares settings reads that each return one Set card, with GetInitData overloaded with or
 * without settingType and where, and two saves that take a YlfxRequestContext.
 */
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;

namespace Ufida.T.RCHK.Interface
{
    /// <summary>
    /// 经营分析设置
    /// </summary>
    public interface ISettingOperation
    {
        Set getSettingList(string settingType);
        Set getTargetManagementList();
        Set GetInitData(string key);
        Set GetInitData(string key, string settingType, string where);
        void saveAllSetting(YlfxRequestContext paras);
        void PersonSaveSetting(YlfxRequestContext paras);
    }
}
