/*
 * Code 2000 gets a fixed module-not-enabled message; any other code takes Code and Msg from a base
 * Error built with that code.
 */
namespace Ufida.T.WL.DTO
{
    public class WLError : Ufida.T.PBC.DTO.Error
    {
        public WLError(int code)
        {
            if (code == 2000)
            {
                Code = 2000;
                Msg = "仓储物流工资模块未启用，请联系管理员";
            }
            else
            {
                Ufida.T.PBC.DTO.Error error = new Ufida.T.PBC.DTO.Error(code);
                Code = error.Code;
                Msg = error.Msg;
            }

        }
    }
}
