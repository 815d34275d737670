/*
 * Rule-setting entity for its DTO; all behavior comes from ScoreMatchingRuleSetting.
 */
using Ufida.T.PBC.BE;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BE
{
    public class DriverSalaryAccountingRuleSetting : ScoreMatchingRuleSetting<Ufida.T.WL.DTO.DriverSalaryAccountingRuleSettingDTO>
    {

    }
}
