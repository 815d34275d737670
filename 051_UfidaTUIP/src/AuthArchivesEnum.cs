namespace Ufida.T.UIP
{
    /// <summary>
    /// The string IDs of archive types used for authorization. The values come in as they are, and
    /// only the callers give them meaning.
    /// </summary>
    public static class AuthArchivesEnum
    {
        /// <summary>
        /// 部门档案ID
        /// </summary>
        private static string _DepartmentArchiveID = "240";

        /// <summary>
        /// 职员档案ID
        /// </summary>
        private static string _ClerkArchiveID = "96";

        /// <summary>
        /// 仓库档案ID
        /// </summary>
        private static string _WarehourseArchiveID = "78";

        /// <summary>
        /// 制单人档案ID
        /// </summary>
        private static string _MakerArchiveID = "551";

        /// <summary>
        /// 客户档案ID
        /// </summary>
        private static string _CustomerArchiveID = "75";

        /// <summary>
        /// 存货档案ID
        /// </summary>
        private static string _InventoryArchiveID = "241";

        /// <summary>
        /// 存货地点档案ID
        /// </summary>
        public const string InvLocationID = "80";

        /// <summary>
        /// 银行账号档案ID
        /// </summary>
        private static string _BankAccountID = "94";

        /// <summary>
        /// 项目档案ID
        /// </summary>
        private static string _ProjectID = "251";

        /// <summary>
        /// 取得部门档案ID
        /// </summary>
        public static string DepartmentArchiveID
        {
            get { return _DepartmentArchiveID; }
        }

        /// <summary>
        /// 职员档案ID
        /// </summary>
        public static string ClerkArchiveID
        {
            get { return _ClerkArchiveID; }
        }

        /// <summary>
        /// 仓库档案ID
        /// </summary>
        public static string WarehourseArchiveID
        {
            get { return _WarehourseArchiveID; }
        }

        /// <summary>
        /// 制单人档案ID
        /// </summary>
        public static string MakerArchiveID
        {
            get { return _MakerArchiveID; }
        }

        /// <summary>
        /// 客户档案ID
        /// </summary>
        public static string CustomerArchiveID
        {
            get { return _CustomerArchiveID; }
        }

        /// <summary>
        /// 存货档案ID
        /// </summary>
        public static string InventoryArchiveID
        {
            get { return _InventoryArchiveID; }
        }

        /// <summary>
        /// 银行账号档案ID
        /// </summary>
        public static string BankAccountID
        {
            get { return _BankAccountID; }
        }

        /// <summary>
        /// 项目档案ID
        /// </summary>
        public static string ProjectID
        {
            get { return _ProjectID; }
        }
    }
}
