/*
 * Control states; Disable is 1 and Enable is 2 here.
 */
namespace Ufida.T.UIP.BaseInfo
{
    public enum ControlState
    {
        None=0,
        Disable,
        Enable,
        Visible,
        Unvisible       
    }
}
