/*
 * Contract for checks that run before an account option changes; IValidator is an empty marker it
 * extends.
 */
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.BAP.Base.AccountOption.Interface
{
    /// <summary>账套选项（功能启用）改变前的校验：false 或异常即拒绝</summary>
    public interface IOptionValidator : IValidator
    {
        bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus);
    }

    /// <summary>校验（标记）</summary>
    public interface IValidator
    {
    }
}
