/*
 * Turns a numeric error code into an Error holding that code and a fixed Chinese message for the
 * user; the parameterless constructor leaves Code and Msg unset so callers can fill them directly.
 */
namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 错误实体
    /// </summary>
    public class Error
    {   
        public int Code { get; set; }
        
        public string Msg { get; set; }
        public Error()
        {

        }
        public Error(int code)
        {
            switch (code)
            {
                case 1000:
                    this.Code = 1000;
                    this.Msg = "当前畅捷通账号未绑定对应员工，请联系管理员在系统管理-用户权限-用户修改界面-用户姓名中绑定员工！";
                    break;
                case 1001:
                    this.Code = 1001;
                    this.Msg = "账套系统缺少项，请联系管理员升级账套或修复账套";
                    break;
                case 1002:
                    this.Code = 1002;
                    this.Msg = "用户薪资查询密码设置失败，请稍后再试";
                    break;
                case 1003:
                    this.Code = 1003;
                    this.Msg = "用户薪资查询密码输入错误";
                    break;
                case 1004:
                    this.Code = 1004;
                    this.Msg = "用户原密码不对，请重新输入";
                    break;
                case 1005:
                    this.Code = 1005;
                    this.Msg = "请求参数格式错误，请重新查询";
                    break;
                case 1006:
                    this.Code = 1006;
                    this.Msg = "账号已停用，禁止查询！";
                    break;
                case 2000:
                    this.Code = 2000;
                    this.Msg = "计件工资模块未启用，请联系管理员";
                    break;
                // Codes not listed, such as 0, 999 or 1500, fall through to Code 0 with a generic
                // "request failed" message, so new Error(1500).Code is 0, not 1500.
                default:
                    this.Code = 0;
                    this.Msg = "请求失败，请稍后再试！";
                    break;
            }
        }
    }
}
