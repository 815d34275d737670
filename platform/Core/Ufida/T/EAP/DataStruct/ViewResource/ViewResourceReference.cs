namespace Ufida.T.EAP.DataStruct.ViewResource
{
    /// <summary>A script or style file a control asks the page to load.</summary>
    public class ViewResourceReference
    {
    }
}
