/*
 * Rejects a list of integral-to-stored-value settings when two entries name the same member type.
 * Each item is used as the settings DTO if it already is one, or else converted through a JSON
 * token. Its member-type id is then recorded in a set by its string form.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// 积分点钞设置（积分转储值）业务处理：missing from the folder, written from its caller IntegralSteadCashSettingService.
    /// </summary>
    public class IntegralSteadCashSettingBP : BusinessEntityBpBase<IntegralSteadCashSetting, IntegralSteadCashSettingDTO>
    {
        /// <summary>
        /// 检查积分转储值设置的会员类别：一个会员类别只能有一条设置
        /// </summary>
        public void CheckMemberType(IList list)
        {
            HashSet<string> memberTypes = new HashSet<string>();
            foreach (object item in list)
            {
                // REST 传来的列表项是 JSON 对象：先转成设置 DTO
                IntegralSteadCashSettingDTO dto = item as IntegralSteadCashSettingDTO ?? JToken.FromObject(item).ToObject<IntegralSteadCashSettingDTO>();
                // Entries with a null member type are skipped. HashSet.Add returns false for an id
                // already seen, so with ids A, B, A the third item throws, carrying the repeated
                // id.
                if (dto.IdmemberType != null && !memberTypes.Add(dto.IdmemberType.ToString()))
                    throw new BusinessException("ME_IntegralSteadCashSetting_Error_00001", dto.IdmemberType);
            }
        }
    }
}
