/*
 * Page identifiers: NonPage is 0, and the others are grouped by thousands, with each group's
 * members sharing a name prefix.
 */
namespace Ufida.T.WA.DTO
{
    public enum PageShowTypeEnum
    {
        NonPage = 0,

        SetPwdConfigNoBtnPage = 1000,
        SetPwdConfigHaveBtnPage = 1001,
        InputPwdPage = 2000,

        QueryWagePageOfAll = 3000,
        QueryWagePageOfWA = 3001,
        QueryWagePageOfPW = 3002,
        QueryWagePageOfWL = 3003,

        ResultWagePage =4000
    }
}
