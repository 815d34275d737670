namespace Ufida.T.EAP.Privilege
{
    /// <summary>The IDs of the archive kinds that row privileges are set on.</summary>
    public static class AuthArchivesEnum
    {
        public const string DepartmentArchiveID = "240";
        public const string ClerkArchiveID = "96";
        public const string WarehourseArchiveID = "78";
        public const string MakerArchiveID = "551";
        public const string CustomerArchiveID = "75";
        public const string InventoryArchiveID = "241";
    }
}
