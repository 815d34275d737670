using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Interface
{
    public interface IMember
    {
        string DecryptString(string value);
    }
}
