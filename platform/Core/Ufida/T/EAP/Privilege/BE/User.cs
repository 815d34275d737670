namespace Ufida.T.EAP.Privilege.BE
{
    /// <summary>Plain stand-in for the platform's user entity: an actor belongs to no group here.</summary>
    public class User
    {
        public string GetGroupId(string idActor)
        {
            return string.Empty;
        }
    }
}
