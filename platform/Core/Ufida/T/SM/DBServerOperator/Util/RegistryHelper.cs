/*
 * Reads and writes the SA password as a plain, unencoded string value under HKEY_LOCAL_MACHINE.
 * Writing creates the key when it is absent.
 */
using System;
using Microsoft.Win32;

namespace Ufida.T.SM.DBServerOperator.Util
{
    /// <summary>The SA password of the DB server, kept in HKLM\SOFTWARE\TPlus\DBServer (value SaPassword).</summary>
    public static class RegistryHelper
    {
        private const string KeyName = @"SOFTWARE\TPlus\DBServer";

        public static string ReadSaPassword()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyName))
            {
                // A missing key or missing value yields an empty string rather than null.
                return key == null ? "" : key.GetValue("SaPassword", "").ToString();
            }
        }

        public static bool RegSaPassword(string password)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName))
                {
                    key.SetValue("SaPassword", password);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as denied registry access, is reported only as false, with the
                // exception discarded.
                return false;
            }
        }
    }
}
