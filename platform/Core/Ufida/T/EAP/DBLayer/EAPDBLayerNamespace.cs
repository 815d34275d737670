namespace Ufida.T.EAP.DBLayer
{
    /// <summary>Stand-in: the repo's files import this namespace; 012 calls none of its types.</summary>
    public static class EAPDBLayerNamespace
    {
    }
}
