// Stand-in (037): platform types of Ufida.T.EAP.Utils that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Utils
{
    public class TDataType
    {
        public static bool IsEmail(string value) { return value != null && System.Text.RegularExpressions.Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"); }
        public static bool IsNumericData(string value) { return !string.IsNullOrEmpty(value) && System.Text.RegularExpressions.Regex.IsMatch(value, @"^\d+$"); }
    }
}
