/*
 * Function states: None plus visible, hidden, enabled and disabled.
 */
namespace Ufida.T.UIP.Base.Context
{
    public enum FunctionStateEnum
    {
        None = 0,
        Visible,
        Unvisible,
        Enable,
        Disable
    }
}
