namespace Ufida.T.EAP.Domains
{
    /// <summary>Plain stand-in for the OQL query options (the persistence piece brings the real one).</summary>
    public class OqlCommand
    {
        public bool IncludeAssociation { get; set; }
        public int StandardLevel { get; set; }
    }
}
