using System;

namespace Ufida.T.EAP.CommonBE.SystemManagement
{
    /// <summary>Backup and restore of databases (the DB config tool only creates it).</summary>
    public class BackBE
    {
    }

    /// <summary>An error of the system management tools, shown to the user as its message.</summary>
    public class MyException : Exception
    {
        public MyException(string message) : base(message) { }
    }
}
