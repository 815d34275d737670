namespace Ufida.T.EAP.DataStruct.ViewResource
{
    /// <summary>A script or style file a control asks the page to load.</summary>
    public class ViewResourceReference
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Group { get; set; }
        public int Index { get; set; }
    }
}
