/*
 * Three enums: a card's view mode, and the enabled or visibility state of controls and functions.
 */
namespace Ufida.T.UIP.BaseInfo
{

    public enum CardState
    {
        None,
        Read,
        New,
        Edit
    }

    public enum ControlState
    {
        None,
        Disable,
        Enable,
        Visible,
        Unvisible
    }

    public enum FunctionState
    {
        None,
        Enable,
        Disable,
        Visible,
        Unvisible
    }

}
