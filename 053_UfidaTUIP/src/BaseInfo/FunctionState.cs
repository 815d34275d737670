/*
 * Function states ordered None, Enable, Disable, Visible, Unvisible from 0.
 */
namespace Ufida.T.UIP.BaseInfo
{
    public enum FunctionState
    {
        None,
        Enable,
        Disable,
        Visible,
        Unvisible
    }
}
