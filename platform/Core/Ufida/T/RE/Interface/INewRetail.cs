using System;
using System.Collections.Generic;

namespace Ufida.T.RE.Interface
{
    public interface INewRetail
    {
    }
}
