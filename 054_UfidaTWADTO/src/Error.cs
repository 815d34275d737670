/*
 * Builds error objects that pair a numeric code with a fixed user-facing message;
 * MbWinXinResponseEntity carries one in its ErrorMsg property next to IsSucceed.
 */
namespace Ufida.T.WA.DTO
{
    public class Error
    {
        public int Code { get; set; }
        public string Msg { get; set; }

        /// <summary>
        /// Leaves Code at 0 and Msg null until they are set through the properties.
        /// </summary>
        public Error() { }

        /// <summary>
        /// Looks the message up in a fixed table of codes 1000 to 1010 and 2000; each case sets
        /// Code itself instead of copying the argument, which lets the default branch store a
        /// different code.
        /// </summary>
        public Error(int code) //根据Code值得到相应的错误描述
        {
            switch (code)
            {
                case 1000:
                    Code = 1000;
                    Msg = "当前畅捷通账号未绑定对应员工，请联系管理员在系统管理-用户权限-用户修改界面-用户姓名中绑定员工！";
                    break;
                case 1001:
                    Code = 1001;
                    Msg = "账套系统缺少项，请联系管理员升级账套或修复账套";
                    break;
                case 1002:
                    Code = 1002;
                    Msg = "用户薪资查询密码设置失败，请稍后再试";
                    break;
                case 1003:
                    Code = 1003;
                    Msg = "用户薪资查询密码输入错误";
                    break;
                case 1004:
                    Code = 1004;
                    Msg = "用户原密码不对，请重新输入";
                    break;
                case 1005:
                    Code = 1005;
                    Msg = "请求参数格式错误，请重新查询";
                    break;
                case 1006:
                    Code = 1006;
                    Msg = "账号已停用，禁止查询！";
                    break;
                case 1007:
                    Code = 1007;
                    Msg = "验证码发送失败，请稍后再试！";
                    break;
                case 1008:
                    Code = 1008;
                    Msg = "验证码错误，请重试！";
                    break;
                case 1009:
                    Code = 1009;
                    Msg = "验证码已失效，请重新获取";
                    break;
                case 1010:
                    Code = 1010;
                    Msg = "请先获取短信验证码";
                    break;
                case 2000:
                    Code = 2000;
                    Msg = "薪资管理模块未启用，请联系管理员";
                    break;
                // Any other input, e.g. new Error(1500) or new Error(-1), ends here with Code 0
                // and a generic retry message, so the unknown code cannot be read back from the
                // object.
                default:
                    Code = 0;
                    Msg = "请求失败，请稍后再试！";
                    break;
            }
        }
    }
}
