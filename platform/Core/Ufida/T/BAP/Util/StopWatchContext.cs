namespace Ufida.T.BAP.Util
{
    /// <summary>The timing of a page's steps.</summary>
    public class StopWatchContext
    {
    }
}
