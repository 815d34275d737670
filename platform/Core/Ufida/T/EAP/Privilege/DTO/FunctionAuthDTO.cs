/*
 * Carries one function-permission row; FunctionAuthService writes every field except ID and
 * Idparent into EAP_FunctionAuth, storing IsSystem as 1 or 0.
 */
namespace Ufida.T.EAP.Privilege.DTO
{
    /// <summary>一项功能权限。</summary>
    public class FunctionAuthDTO
    {
        public string ID { get; set; }
        public string Idparent { get; set; }
        public string MenuCode { get; set; }
        public string FunctionCode { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ExpressionName { get; set; }
        public string ControlID { get; set; }
        public int ControlType { get; set; }
        public int TabIndex { get; set; }
        public bool IsSystem { get; set; }
    }
}
